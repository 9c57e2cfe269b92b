// Test helper: starts the mod once as BepInEx would (dependencies first, Awake, then Start), and
// lays out a fresh battle on the stand-in game for each test.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using BepInEx;
using DiskCardGame;
using Infiniscryption.PackManagement;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class Game
{
    internal static FTN.Plugin Plugin;

    static Game()
    {
        Paths.PluginPath = AppContext.BaseDirectory;
        Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "ftn-tests-" + Guid.NewGuid().ToString("N"));
        BaseUnityPlugin[] plugins = {
            new GameObject("Sigils").AddComponent<NevernamedsSigils.SigilsPlugin>(),
            new GameObject("PackManager").AddComponent<PackPlugin>(),
            Plugin = new GameObject("FTN").AddComponent<FTN.Plugin>(),
        };
        foreach (string step in new[] { "Awake", "Start" })
            foreach (BaseUnityPlugin plugin in plugins)
                plugin.GetType().GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(plugin, null);
    }

    internal static void Start() { }

    // A fresh board, hand, deck and run, with every manager the battle code asks for.
    internal static BoardManager Battle(int width = 4)
    {
        Start();
        BoardManager board = BoardManager.Create(width);
        new GameObject("Triggers").AddComponent<GlobalTriggerHandler>();
        new GameObject("Turns").AddComponent<TurnManager>();
        new GameObject("Resources").AddComponent<ResourcesManager>();
        new GameObject("Hand").AddComponent<PlayerHand>();
        new GameObject("Spawner").AddComponent<CardSpawner>();
        new GameObject("Piles").AddComponent<CardDrawPiles3D>();
        new GameObject("View").AddComponent<ViewManager>();
        new GameObject("Table").AddComponent<TableVisualEffectsManager>();
        new GameObject("Text").AddComponent<TextDisplayer>();
        RunState.Run = new RunState();
        return board;
    }

    internal static void Run(IEnumerator routine) => MonoBehaviour.Run(routine);

    // Plays the named card into the slot, firing its triggers as the game does.
    internal static PlayableCard Play(string name, CardSlot slot) => Play(CardLoader.GetCardByName(name), slot);

    internal static PlayableCard Play(CardInfo info, CardSlot slot)
    {
        PlayableCard card = PlayableCard.Spawn(info, !slot.IsPlayerSlot);
        Run(Singleton<BoardManager>.Instance.ResolveCardOnBoard(card, slot));
        return card;
    }
}
