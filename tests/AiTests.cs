using UnityEngine;
using Xunit;

/// <summary>
/// The computer players: both choosers take a capture rather than throw a card away.
/// </summary>
[Collection("engine")]
public class AiTests
{
    [Fact]
    public void computerPrefersACaptureToAThrowAway()
    {
        World.reset();
        World.deck();
        // Seat 1 holds a 5 and a 2; the table holds a 5. The others hold cards that can't sweep a 5 + 2.
        Hand[] hands =
        {
            World.hand("Hand0", World.card(9, 0), World.card(10, 0)),
            World.hand("Hand1", World.card(2, 1), World.card(5, 1)),
            World.hand("Hand2", World.card(9, 1), World.card(10, 1)),
            World.hand("Hand3", World.card(9, 2), World.card(10, 2)),
        };
        Hand table = World.hand("Table", World.card(5, 2));

        // The dealer is only the state holder here: disabled, so its Start (the match) never runs.
        DealerSingle2vs2 dealer = new GameObject("Dealer").AddComponent<DealerSingle2vs2>();
        dealer.enabled = false;
        dealer.hand = hands;
        dealer.score = new[] { World.pile("Score0", 0), World.pile("Score1", 0), World.pile("Score2", 0), World.pile("Score3", 0) };
        dealer.table = table;
        dealer.turn = 1;
        AIsingle2vs2 ai = new GameObject("AI").AddComponent<AIsingle2vs2>();
        World.frames(1);
        ai.aiInitialize();

        Assert.Equal("5 spade", ai.throwCardUnknownInformation(hands[1]).name);

        ai.tree.updateTree(hands, table, 1, 2);
        Assert.Equal("5 spade", ai.throwCardPerfect(hands[1]).name);
    }
}
