/*
 * Drives the whole game through scripted text commands and checks what a player would see: panels,
 * texts, the hero's cell and direction, the active path tiles and saved progress. Each test first
 * calls NewGame, which tears down the previous game, clears static events and singleton instances,
 * seeds the random generator and replays its command lines. Run then feeds more lines to the same
 * Game. Cell rounds a position to whole x and z, and Sum adds them; on the zigzag path that sum is
 * the number of steps from the start tile. Console output is captured, so sounds and printed
 * service replies can be asserted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Valratra.DesignPatterns;
using Valratra.UI;
using Xunit;
using ZenreNix.ZigZag;
using ZenreNix.ZigZag.Example;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class GameTests
    {
        /// <summary>
        /// Collects everything written to the console once NewGame redirects it. xUnit builds a new
        /// instance per test, so each test searches only its own output.
        /// </summary>
        private readonly StringWriter _output = new StringWriter();
        private Game _game;

        /// <summary>
        /// These read Instance on every access, so after NewGame clears the singletons they resolve
        /// the new game's objects.
        /// </summary>
        private static PlayerController Player => GameManager.Instance.PlayerController;
        private static GameCanvas Canvas => GameCanvas.Instance;

        [Fact]
        public void StartingARoundOpensTheGamePanelAndRunsTheHero()
        {
            NewGame("wait 2", "click startGame");

            Assert.True(Canvas.PanelGame.gameObject.activeSelf);
            Assert.False(Canvas.PanelMainMenu.gameObject.activeSelf);
            Assert.True(Player.GetComponent<Animator>().GetBool("isRunning"));
            Assert.Equal("0", Text("currentScoreText"));
        }

        [Fact]
        public void TapTurnsTheHeroOnlyWhileItRuns()
        {
            // The tap turns the hero from +x onto +z at the path's corner, so 0.2 s later it
            // stands on (2,1) and is no longer moving forward.
            NewGame("wait 2", "click startGame", "wait 0.6", "tap", "wait 0.2");
            Assert.False(Player.MovingForward);
            Assert.Equal((2, 1), Cell(Player));

            // The second tap turns the hero back to +x and it runs off the path. A tap on the
            // game-over screen must not turn it again, so MovingForward stays true.
            Run("tap", "wait 2");
            Assert.True(Canvas.PanelGameOver.gameObject.activeSelf);
            InputManager.Instance.TapScreenButton();
            Assert.True(Player.MovingForward);
        }

        [Fact]
        public void ZigzagPathStartsSafeAndGrowsOneTilePerTileFromTheRing()
        {
            NewGame("wait 2");
            // Sorting by x + z puts the tiles in path order, since each step adds one to x or to
            // z. The 19 tiles have sums 0 to 18 before the round starts.
            var path = Tiles().OrderBy(Sum).ToList();
            Assert.Equal(19, path.Count);
            Assert.Equal(new[] { (0, 0), (1, 0), (2, 0), (2, 1) }, path.Take(4).Select(Cell));
            Assert.DoesNotContain(path.Take(4), HasGem);
            // Zip pairs each tile with the one before it, so every neighbouring pair must be
            // exactly one step apart.
            Assert.All(path.Skip(1).Zip(path), pair => Assert.Equal(1, Sum(pair.First) - Sum(pair.Second)));
            Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Tree");

            Run("click startGame");
            // Follow(6) plays 360 frames and taps at each corner, so the hero stays on the path.
            Follow(6);
            var score = ScoreManager.Instance.CurrentScore;
            Assert.True(score > 11);
            Assert.Equal(30, Tiles().Count);
            // The far end stays 18 steps ahead of the score, as at the start (score 0, highest sum
            // 18). One tile is laid per tile passed, so a score of 12 gives a last tile at sum 30.
            Assert.Equal(18 + score, Tiles().Max(Sum));
        }

        [Fact]
        public void OpenPathLaysRowsPoolsTilesBehindAndEndsOnAnObstacle()
        {
            // The open path starts as a 5 by 5 block of rows across x, with cells 0 to 4 on each
            // axis.
            NewGame(true, false, "wait 1");
            Assert.Equal(25, Tiles().Count);
            Assert.All(Tiles(), t => Assert.True(Cell(t).x < 5 && Cell(t).z < 5));
            // Kept so the test can later check that these same objects reappear in rows further
            // ahead.
            var firstRow = Tiles().Where(t => Cell(t).x == 0).ToList();

            Run("click startGame", "wait 1");
            Assert.Equal((3, 0), Cell(Player));
            Assert.Equal(25, Tiles().Count);
            // With the hero at x = 3, Enumerable.Range(3, 5) gives rows 3 to 7. The rows at x = 0
            // to 2 were laid again ahead, and the count stays 25.
            Assert.Equal(Enumerable.Range(3, 5), Tiles().Select(t => Cell(t).x).Distinct().OrderBy(x => x));
            Assert.Contains(firstRow, t => t.IsActive && Cell(t).x > 4);
            // Every row keeps at least one tile without an obstacle, so a way forward exists.
            Assert.All(Tiles().GroupBy(t => Cell(t).x), row => Assert.Contains(row, t => !t.HasObstacle));

            // Calling Activate(false, true) on the tile straight ahead at (4,0) must end the round
            // within 0.5 s, with the hero stopped on that cell.
            Tiles().First(t => Cell(t) == (4, 0)).Activate(false, true);
            Run("wait 0.5");
            Assert.True(Canvas.PanelGameOver.gameObject.activeSelf);
            Assert.Equal((4, 0), Cell(Player));
        }

        [Fact]
        public void ScoreAndGemsCountTheTilesPassed()
        {
            NewGame("wait 2");
            // Gem tiles are recorded by step number before the round, so collected gems can be
            // counted from the hero's final step alone.
            var gems = Tiles().Where(HasGem).Select(Sum).ToList();

            Run("click startGame");
            Follow(3);
            var score = Sum(Player);
            // Every gem at or before the hero's step counts. With a score of 15 and gems at steps
            // 4, 9 and 16, two are expected.
            var expectedGems = gems.Count(sum => sum <= score);
            Assert.True(expectedGems > 0);
            Assert.Equal(score, ScoreManager.Instance.CurrentScore);
            Assert.Equal(score.ToString(), Text("currentScoreText"));
            Assert.Equal(expectedGems, SaveDataManager.Instance.Gems);
            Assert.Equal(expectedGems.ToString(), Text("currentGemsText"));
        }

        [Fact]
        public void FallingOffEndsTheRoundAndKeepsOnlyANewBest()
        {
            // With no tap the hero runs along +x past the corner at (2,0) and falls at (3,0),
            // having scored 2 for the tiles at x = 1 and 2.
            NewGame("wait 2", "click startGame", "wait 2");
            Assert.True(Canvas.PanelGameOver.gameObject.activeSelf);
            Assert.False(Canvas.PanelGame.gameObject.activeSelf);
            Assert.Equal((3, 0), Cell(Player));
            Assert.Equal("2", Text("scoreText"));
            Assert.Equal("2", Text("bestScoreText"));
            Assert.Equal("0", Text("gemsText"));
            Assert.False(Player.GetComponent<Animator>().GetBool("isRunning"));
            // The Shadow child is gone after a fall. The continue and back-to-menu tests check
            // that it returns.
            Assert.DoesNotContain(Player.GetComponentsInChildren<Transform>(), t => t.name == "Shadow");
            Assert.Contains("\"HighestScore\":2", File.ReadAllText("save.json"));

            // A tap right at the start turns the hero off the path at (0,0), so this round ends at
            // 0. The best score of 2 is kept, not replaced by the lower score.
            Run("click goToMainMenu", "wait 2", "click startGame", "tap", "wait 1");
            Assert.Equal("0", Text("scoreText"));
            Assert.Equal("2", Text("bestScoreText"));
            Run("click goToMainMenu", "click leaderboard");
            Assert.Contains("Leaderboard: best score 2", _output.ToString());
        }

        [Fact]
        public void RewardAdAddsGemsOncePerOpening()
        {
            // A reward click adds 10 gems and hides the reward button on this game-over screen;
            // the next game over offers it again.
            NewGame("wait 2", "click startGame", "wait 2", "click reward");
            Assert.Equal(10, SaveDataManager.Instance.Gems);
            Assert.Equal("10", Text("gemsText"));
            Assert.False(Shows("reward"));

            Run("click continue", "wait 1");
            Assert.True(Shows("reward"));
        }

        [Fact]
        public void ContinueGoesOnFromTheLastTileWithTheSameScore()
        {
            NewGame("wait 2", "click startGame", "wait 2", "click continue");
            Assert.True(Canvas.PanelGame.gameObject.activeSelf);
            // Continue puts the hero back on the last tile it stood on, (2,0), not at the start.
            Assert.Equal((2, 0), Cell(Player));
            Assert.Equal("2", Text("currentScoreText"));
            Assert.True(Player.GetComponent<Animator>().GetBool("isRunning"));
            Assert.Contains(Player.GetComponentsInChildren<Transform>(), t => t.name == "Shadow");

            // From (2,0) the tap turns onto (2,1) for one more point. The 22 active tiles are the
            // 19 from the start plus one for each of the 3 steps.
            Run("tap", "wait 0.5");
            Assert.Equal(3, ScoreManager.Instance.CurrentScore);
            Assert.Equal(22, Tiles().Count);
        }

        [Fact]
        public void BackToMenuResetsTheRound()
        {
            // The menu puts the hero back on (0,0) facing +x with score 0. After 2 s a fresh path
            // of 19 tiles is laid, and 0.5 s of running scores 1.
            NewGame("wait 2", "click startGame", "wait 2", "click goToMainMenu");
            Assert.True(Canvas.PanelMainMenu.gameObject.activeSelf);
            Assert.Equal(0, ScoreManager.Instance.CurrentScore);
            Assert.Equal((0, 0), Cell(Player));
            Assert.True(Player.MovingForward);
            Assert.Contains(Player.GetComponentsInChildren<Transform>(), t => t.name == "Shadow");

            Run("wait 2");
            Assert.Equal(19, Tiles().Count);
            Run("click startGame", "wait 0.5");
            Assert.Equal("1", Text("currentScoreText"));
        }

        [Fact]
        public void ShopBrowsesBuysAndRestoresTheHeroInUse()
        {
            NewGame();
            SaveDataManager.Instance.Gems = 60;
            // Left steps back and wraps: from Hero0 it shows Hero2, priced 100. With 60 gems that
            // price is red, and buying only plays the error sound.
            Run("click shop", "click left");
            Assert.Equal("Hero2", ShownHero());
            Assert.Equal("100", Text("buyButtonPriceText"));
            Assert.Equal(Color.red, TextComponent("buyButtonPriceText").color);
            Run("click buy");
            Assert.Contains("(sound: error)", _output.ToString());
            Assert.Equal(60, SaveDataManager.Instance.Gems);

            Run("click left");
            Assert.NotEqual(Color.red, TextComponent("buyButtonPriceText").color);
            // Hero1 costs 50 (the balance goes from 60 to 10). It becomes the hero in use, so its
            // buy button is disabled.
            Run("click buy");
            Assert.Equal(10, SaveDataManager.Instance.Gems);
            Assert.Equal(1, SaveDataManager.Instance.CurrentHero);
            Assert.Equal("IN USE", Text("buyButtonBoughtText"));
            Assert.False(Button("buy").Button.interactable);

            // Right wraps the other way, Hero1 to Hero2 to Hero0. Hero0 is owned but not in use,
            // so it offers USE. Back shows the hero in use, not the one browsed.
            Run("click right", "click right");
            Assert.Equal("Hero0", ShownHero());
            Assert.Equal("USE", Text("buyButtonBoughtText"));
            Run("click back");
            Assert.Equal("Hero1", ShownHero());
        }

        [Fact]
        public void BuyingTheLastHeroUnlocksTheAchievement()
        {
            NewGame();
            // 150 gems pay for Hero1 (50) and then Hero2 (100). The shop reopens on the hero in
            // use, so one right click reaches the next hero, and all-heroes appears only after the
            // second buy.
            SaveDataManager.Instance.Gems = 150;
            Run("click shop", "click right", "click buy", "click back", "click achievement");
            Assert.Contains("Achievements: none", _output.ToString());

            Run("click shop", "click right", "click buy", "click back", "click achievement");
            Assert.Contains("Achievements: all-heroes", _output.ToString());
        }

        [Fact]
        public void SoundButtonMutesAndUnmutes()
        {
            // While muted, the shop click writes no sound line. Unmuting swaps the sprite and
            // plays the button sound again.
            NewGame("click sound", "click shop");
            Assert.True(SaveDataManager.Instance.AudioMuted);
            Assert.DoesNotContain("(sound:", _output.ToString());

            Run("click back", "click sound");
            Assert.False(SaveDataManager.Instance.AudioMuted);
            Assert.Equal("soundOnSprite", Object.FindObjectOfType<Image>().sprite.name);
            Assert.Contains("(sound: button)", _output.ToString());
        }

        [Fact]
        public void NoAdsIsAnsweredUnpaid()
        {
            NewGame("click noAds");
            Assert.Contains("not paid", _output.ToString());
            Assert.Equal(0, SaveDataManager.Instance.Gems);
        }

        [Fact]
        public void ProgressComesBackAfterQuitting()
        {
            NewGame();
            SaveDataManager.Instance.Gems = 60;
            // Buying Hero1 (60 to 10), muting, a round scoring 2 and one reward of 10 leave 20
            // gems in the save.
            Run("click shop", "click right", "click buy", "click back", "click sound", "wait 2", "click startGame", "wait 2", "click reward");
            Engine.Quit();

            // keepSave leaves save.json in place, so the new game loads the earlier progress.
            NewGame(false, true);
            Assert.Equal(20, SaveDataManager.Instance.Gems);
            Assert.Equal(2, SaveDataManager.Instance.HighestScore);
            Assert.Equal(new[] { true, true, false }, SaveDataManager.Instance.BoughtHeroes);
            Assert.Equal("Hero1", ShownHero());
            Assert.Equal("soundOffSprite", Object.FindObjectOfType<Image>().sprite.name);
        }

        private void NewGame(params string[] lines)
        {
            NewGame(false, false, lines);
        }

        /// <summary>
        /// Unity loads one scene a run; this clears what an earlier scene left in static state.
        /// </summary>
        private void NewGame(bool openPath, bool keepSave, params string[] lines)
        {
            // Quits the previous game, then resets static state by reflection over every type in
            // the game assembly.
            Engine.Quit();
            foreach (var type in typeof(GameManager).Assembly.GetTypes())
            {
                // Each private static delegate field is cut back to the first entry of its
                // invocation list, so handlers subscribed after it stop being called.
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => f.FieldType.IsSubclassOf(typeof(Delegate))))
                {
                    if (field.GetValue(null) is Delegate handlers)
                    {
                        field.SetValue(null, handlers.GetInvocationList()[0]);
                    }
                }

                // Only types whose direct base is SingletonMonobehaviour<T> match. Each closed
                // generic type has its own static _instance, and clearing it makes Instance look
                // up the new game's object.
                if (type.BaseType is { IsGenericType: true } singleton && singleton.GetGenericTypeDefinition() == typeof(SingletonMonobehaviour<>))
                {
                    singleton.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
                }
            }

            // Without keepSave the file is deleted, so the test starts with no saved progress.
            if (!keepSave)
            {
                File.Delete("save.json");
            }

            // Redirected before the game is built, so messages written during startup are captured
            // too.
            Console.SetOut(_output);
            // The fixed seed makes the path, gems and obstacles the same every run, which the
            // exact cells and counts asserted above rely on.
            UnityEngine.Random.InitState(7);
            _game = new Game(openPath);
            Run(lines);
        }

        private void Run(params string[] lines)
        {
            foreach (var line in lines)
            {
                _game.Run(line);
            }
        }

        /// <summary>
        /// Plays as a careful player: taps whenever the next cell ahead holds no tile.
        /// </summary>
        private void Follow(float seconds)
        {
            // Runs seconds * 60 frames of about 1/60 s each, so Follow(3) plays 180 frames.
            for (var frame = 0; frame < seconds * 60; frame++)
            {
                var ahead = Cell(Player);
                // Moving forward means +x; after a turn the hero moves along +z.
                ahead = Player.MovingForward ? (ahead.x + 1, ahead.z) : (ahead.x, ahead.z + 1);
                // A tap is sent only when the next cell has no active tile, which turns the hero
                // at each corner.
                if (!Tiles().Any(t => Cell(t) == ahead))
                {
                    Run("tap");
                }

                Run("wait 0.0167");
            }
        }

        private static List<PathElement> Tiles()
        {
            // Inactive tiles are skipped, so counts cover only the path in play.
            return Object.FindObjectsOfType<PathElement>().Where(t => t.IsActive).ToList();
        }

        /// <summary>
        /// Rounding absorbs movement within a cell, so a hero at x = 2.4 counts as cell 2.
        /// </summary>
        private static (int x, int z) Cell(Component c)
        {
            return (Mathf.RoundToInt(c.transform.position.x), Mathf.RoundToInt(c.transform.position.z));
        }

        private static int Sum(Component c)
        {
            return Cell(c).x + Cell(c).z;
        }

        private static bool HasGem(PathElement tile)
        {
            return tile.GetComponentsInChildren<Transform>().Any(t => t.name == "Gem");
        }

        private static string ShownHero()
        {
            // The hero model is the one child whose name starts with Hero; Single throws if there
            // are none or several.
            return Player.GetComponentsInChildren<Transform>().Single(t => t.name.StartsWith("Hero")).name;
        }

        private static Text TextComponent(string name)
        {
            return Object.FindObjectsOfType<Text>().Single(t => t.name == name);
        }

        private static string Text(string name)
        {
            return TextComponent(name).text;
        }

        private static ValratraButton Button(string name)
        {
            // SingleOrDefault gives null when no button has that name, which Shows turns into
            // false.
            return Object.FindObjectsOfType<ValratraButton>().SingleOrDefault(b => b.name == name);
        }

        private static bool Shows(string name)
        {
            return Button(name) != null;
        }
    }
}
