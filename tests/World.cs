using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Test helper: a fresh engine world, and cards made as the game makes them (Deck.make).
/// </summary>
static class World
{
    public static void reset()
    {
        Host.reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "scopa-tests-" + Guid.NewGuid().ToString("N"));
        GameMode.mode = 0;
        GameMode.winScore = 11;
    }

    public static void frames(int n)
    {
        for (int i = 0; i < n; i++)
            Host.frame(1f / 60);
    }

    /// <summary>The 40 cards, made by Deck.make with a card prefab, started by a frame.</summary>
    public static Deck deck()
    {
        new GameObject("Settings").AddComponent<Settings>();
        CardsSource source = new GameObject("CardsSource").AddComponent<CardsSource>();
        source.rows = 4;
        source.columns = 10;
        GameObject prefab = Host.makePrefab("Card");
        prefab.AddComponent<SpriteRenderer>();
        prefab.AddComponent<BoxCollider2D>();
        prefab.AddComponent<Card>();
        GameObject d = new GameObject("Deck");
        d.AddComponent<SpriteRenderer>();
        Deck deck = d.AddComponent<Deck>();
        deck.card_prefab = prefab;
        frames(1);
        deck.make();
        frames(1);
        return deck;
    }

    /// <summary>A card by its face value (1-10) and suit (0 bastoni, 1 spade, 2 coppe, 3 denari).</summary>
    public static Card card(int faceValue, int suit)
    {
        return UnityEngine.Object.FindObjectsOfType<Card>().First(c => c.value == faceValue - 1 && c.suit == suit);
    }

    /// <summary>A Deck (capture pile) holding the given cards, with its list refreshed by a frame.</summary>
    public static Deck pile(string name, int scopa, params Card[] cards)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<SpriteRenderer>();
        Deck pile = go.AddComponent<Deck>();
        foreach (Card c in cards)
            c.transform.SetParent(go.transform);
        frames(1);
        pile.scopa = scopa;
        return pile;
    }

    /// <summary>A Hand holding the given cards, with its list refreshed by a frame.</summary>
    public static Hand hand(string name, params Card[] cards)
    {
        Hand hand = new GameObject(name).AddComponent<Hand>();
        hand.columns = 10;
        hand.handType = 1;
        foreach (Card c in cards)
            c.transform.SetParent(hand.transform);
        return hand;
    }
}
