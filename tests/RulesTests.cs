using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the matches rest on: captures (GUtils.evaluateTrick) and the hand's score
/// (GUtils.evaluateGame), on cards made by Deck.make.
/// </summary>
[Collection("engine")]
public class RulesTests
{
    public RulesTests()
    {
        World.reset();
        World.deck();
    }

    static string[] names(Combination comb)
    {
        return comb.comb.Select(t => string.Join(",", t.Select(c => c.name))).ToArray();
    }

    [Fact]
    public void captureBySameValueAndBySumsOfTwoToFour()
    {
        // A 7 on 3, 4, 7, 2: the single 7 and the pair 3 + 4.
        List<Card> table = new List<Card> { World.card(3, 0), World.card(4, 1), World.card(7, 2), World.card(2, 3) };
        Combination comb = GUtils.evaluateTrick(table, World.card(7, 0));
        Assert.Equal(new[] { "7 coppe,7 bastoni", "3 bastoni,4 spade,7 bastoni" }, names(comb));
        // The single card scores less than the pair, so the pair is the best capture.
        Assert.Equal(3, comb.maximumScoreComb.Length);

        // Three cards: 1 + 2 + 4 = 7.
        table = new List<Card> { World.card(1, 0), World.card(2, 1), World.card(4, 2) };
        Assert.Equal(new[] { "1 bastoni,2 spade,4 coppe,7 spade" }, names(GUtils.evaluateTrick(table, World.card(7, 1))));

        // Four cards: 1 + 2 + 3 + 4 = 10.
        table = new List<Card> { World.card(1, 1), World.card(2, 2), World.card(3, 1), World.card(4, 3) };
        Assert.Equal(new[] { "1 spade,2 coppe,3 spade,4 denari,10 bastoni" }, names(GUtils.evaluateTrick(table, World.card(10, 0))));
    }

    [Fact]
    public void noCaptureLeavesNoBestCombination()
    {
        List<Card> table = new List<Card> { World.card(5, 0), World.card(6, 1) };
        Combination comb = GUtils.evaluateTrick(table, World.card(3, 2));
        Assert.Empty(comb.comb);
        Assert.Null(comb.maximumScoreComb);
    }

    [Fact]
    public void inModeOneAnAceTakesTheWholeTable()
    {
        GameMode.mode = 1;
        List<Card> table = new List<Card> { World.card(5, 0), World.card(9, 1), World.card(1, 2) };
        Combination comb = GUtils.evaluateTrick(table, World.card(1, 3));
        Assert.Equal(new[] { "5 bastoni,9 spade,1 coppe,1 denari" }, names(comb));

        // In mode 0 the same ace takes only the other ace.
        GameMode.mode = 0;
        Assert.Equal(new[] { "1 coppe,1 denari" }, names(GUtils.evaluateTrick(table, World.card(1, 3))));
    }

    [Fact]
    public void evaluateGameGivesEachPointAndTotal()
    {
        // Team 1: the settebello, more denari, more cards, a primiera of four sevens, two scope.
        Deck team1 = World.pile("Team1", 2, World.card(7, 3), World.card(7, 0), World.card(7, 1), World.card(7, 2), World.card(2, 3));
        // Team 2: one card, one scopa.
        Deck team2 = World.pile("Team2", 1, World.card(5, 0));
        int[][] res = GUtils.evaluateGame(team1, team2);
        Assert.Equal(new[] { 2, 1 }, res[0]);          //scope
        Assert.Equal(new[] { 5, 1 }, res[1]);          //cards
        Assert.Equal(new[] { 84, 15 - 3 }, res[2]);    //primiera: a missing suit counts -1
        Assert.Equal(new[] { 1, 0 }, res[3]);          //settebello
        Assert.Equal(new[] { 2, 0 }, res[4]);          //denari
        Assert.Equal(new[] { 2 + 1 + 1 + 1 + 1, 1 }, res[5]);
    }

    [Fact]
    public void tiesGiveNoPoint()
    {
        // Equal cards, equal denari, equal primiera (each side misses two suits): only the scopa.
        Deck team1 = World.pile("Team1", 0, World.card(3, 0), World.card(4, 3));
        Deck team2 = World.pile("Team2", 1, World.card(3, 3), World.card(4, 1));
        int[][] res = GUtils.evaluateGame(team1, team2);
        Assert.Equal(new[] { 2, 2 }, res[1]);
        Assert.Equal(new[] { 25, 25 }, res[2]);
        Assert.Equal(new[] { 1, 1 }, res[4]);
        Assert.Equal(new[] { 0, 0 }, res[3]);
        Assert.Equal(new[] { 0, 1 }, res[5]);
    }
}
