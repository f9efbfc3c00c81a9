/// <summary>
/// The phases a dealer goes through in a hand. matchingDeck is the online wait for all players
/// and the shared deck.
/// </summary>
public enum GameState
{
    gameSetup,
    sortCards,
    turn,
    evaluating,
    finish,
    matchingDeck
}
