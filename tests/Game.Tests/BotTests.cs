using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests;

/// <summary>
/// The bots of the single-player battle as the Host joins it: a guest signed in to the menu plays on
/// map6, and the room that runs in the game (LocalServerRoom) moves, kills and respawns its
/// LocalServerAiPlayer bots.
/// </summary>
[Collection("Engine")]
public class BotTests : IDisposable
{
    private readonly GameFlow _game = new GameFlow();

    public void Dispose()
    {
        _game.Dispose();
    }

    [Fact]
    public void BotKilledAndRespawnedBeforeItsAiStartsRunsOneAi()
    {
        var room = Enter();
        var bot = (LocalServerAiPlayer)room.serverState.users[1];

        // Killed, and spawned again at once, as when its respawn comes while its AI still waits
        // to start.
        bot.health = 0;
        Assert.True(GameFlow.Run(() => !bot.isSpawned, 5));
        room.Respawn(bot.id, 0);

        // Past the auto-respawn and the start delay (3 s each at most), kept alive, the bot walks
        // at most one step of its weapon's speed a frame, not two.
        float step = (DataManager.GameWeapons[bot.weaponId].ActualStats().MoveSpeed - 2f) / 60f;
        float most = 0f;
        for (int i = 0; i < 510; i++)
        {
            bot.health = 100000;
            var at = bot.position;
            Engine.Frame();
            if (i >= 390) most = Mathf.Max(most, Vector2.Distance(at, bot.position));
        }
        Assert.True(most <= step * 1.01f, most + " > " + step);
    }

    [Fact]
    public void BotWithoutAutoRespawnStaysDead()
    {
        var room = Enter();
        var bot = (LocalServerAiPlayer)room.serverState.users[1];

        bot.isAutoRespawned = false;
        bot.health = 0;
        Assert.True(GameFlow.Run(() => !bot.isSpawned, 5));
        Engine.RunFor(3.5f);
        Assert.False(bot.isSpawned);
    }

    /// <summary>Signs in, plays single-player and runs until the player is spawned; the room it plays in.</summary>
    private LocalServerRoom Enter()
    {
        _game.SignInToMenu();
        MainController.instance.PlaySinglePlayer();
        Assert.True(GameFlow.Run(() => SceneManager.GetActiveScene().buildIndex == (int)Scenes.Arena
            && BattleController.localPlayerIsSpawned && Engine.ActiveComponents(typeof(BattleSplash)).Count == 0, 30));
        Engine.Frame();
        return (LocalServerRoom)typeof(LocalServer).GetField("localServer", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(BattleController.connectionBridge);
    }
}
