/*
 * Drives the game form through xUnit tests. A subclass shows the form, feeds it key, mouse and
 * timer events through its own protected handlers, and reads or calls its private members by
 * reflection. Each test builds a fresh form in a using block, which disposes it afterwards. Tests
 * step the game by calling the timer handler directly, then check player state and the board. The
 * board is a two-dimensional array indexed [x, y], and the tests read and set its cells directly.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DravaVio.Tests {
    // The form as Main creates it, driven through its own event methods; its private state read by reflection.
    public class Game : BrareTro {
        /// <summary>
        /// Lookups go through typeof(BrareTro), because private members of a base class are not
        /// returned when reflecting on the derived type.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Showing the form in the constructor runs its Load handling before any test reads state.
        /// </summary>
        public Game() { Show(); }
        /// <summary>
        /// A wrong name makes GetField return null, so this fails with a NullReferenceException
        /// rather than returning a default.
        /// </summary>
        public T Get<T>(string name) { return (T)typeof(BrareTro).GetField(name, Private).GetValue(this); }
        /// <summary>
        /// Exceptions thrown inside the invoked method arrive wrapped in a
        /// TargetInvocationException.
        /// </summary>
        public object Call(string name, params object[] args) { return typeof(BrareTro).GetMethod(name, Private).Invoke(this, args); }
        public CPlayer PlayerBot { get { return Get<CPlayer>("PlayerBot"); } }
        public CPlayer PlayerTop { get { return Get<CPlayer>("PlayerTop"); } }
        public int[,] Board { get { return Get<int[,]>("CoordinatesHit"); } }
        public int BlockSize { get { return Get<int>("m_nSize"); } }
        public bool Timer { get { return Get<Timer>("tmrFillTimer").Enabled; } }
        /// <summary>
        /// One call is one game step, so tests advance deterministically without pumping a message
        /// loop for the real timer.
        /// </summary>
        public void Tick() { Call("tmrFillTimer_Tick", this, EventArgs.Empty); }
        public void Key(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
        /// <summary>
        /// Needs at least one point: it presses at the first point, moves through the rest and
        /// releases at the last.
        /// </summary>
        public void Drag(params Point[] points) {
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, points[0].X, points[0].Y, 0));
            for (int i = 1; i < points.Length; i++) { MoveMouse(points[i]); }
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, points[points.Length - 1].X, points[points.Length - 1].Y, 0));
        }
        public void MoveMouse(Point point) { OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, point.X, point.Y, 0)); }
        // A wall drawn across the bottom player's path, a few steps to its right.
        public void WallRightOfBot(int nGap) {
            // The x coordinate lies nGap past the block's right edge, and the 30-pixel vertical
            // line is centred on the player's y.
            int nX = PlayerBot.p_nX + BlockSize + nGap;
            Drag(new Point(nX, PlayerBot.p_nY - 15), new Point(nX, PlayerBot.p_nY + 15));
        }
        public int Marks() {
            int nCount = 0;
            // The sum counts marked cells only while every cell holds 0 or 1.
            foreach (int n in Board) { nCount += n; }
            return nCount;
        }
    }

    public class BrareTroTests {
        [Fact]
        public void StartsWithItsIconAndBothComputerPlayers() {
            using (var game = new Game()) {
                Assert.Equal(16, game.Icon.Width);
                Assert.True(game.PlayerTop.p_bActive && game.PlayerTop.p_bComp);
                Assert.True(game.PlayerBot.p_bActive && game.PlayerBot.p_bComp);
                Assert.True(game.Timer);
            }
        }

        [Fact]
        public void ComputerPlayersMoveAndMarkTheBoard() {
            using (var game = new Game()) {
                Point top = new Point(game.PlayerTop.p_nX, game.PlayerTop.p_nY), bot = new Point(game.PlayerBot.p_nX, game.PlayerBot.p_nY);
                // Twenty steps must leave both players somewhere new with more than 40 cells
                // marked.
                for (int i = 0; i < 20; i++) { game.Tick(); }
                Assert.NotEqual(top, new Point(game.PlayerTop.p_nX, game.PlayerTop.p_nY));
                Assert.NotEqual(bot, new Point(game.PlayerBot.p_nX, game.PlayerBot.p_nY));
                Assert.True(game.Marks() > 40);
            }
        }

        [Fact]
        public void ComputerTurnsAwayFromATrailAhead() {
            using (var game = new Game()) {
                // An arrow key hands the bottom player to the keyboard and Enter returns it to the
                // computer, so the computer makes the next move.
                game.Key(Keys.Right);
                game.Key(Keys.Enter);
                game.WallRightOfBot(2);
                game.Tick();
                // The char must be one of 'U' or 'D', that is, the computer turned vertically
                // instead of running into the wall.
                Assert.Contains(game.PlayerBot.p_nLKP, "UD");
                Assert.False(game.PlayerBot.p_bPlayerStop);
            }
        }

        [Fact]
        public void PlayerStopsAtATrailAndBothStoppedStartTheNextLevel() {
            using (var game = new Game()) {
                game.Key(Keys.Right);
                // The human player moves 2 per step, so the 4-pixel gap lets the first step pass
                // and the second step stop at the wall.
                game.WallRightOfBot(4);
                game.Tick();
                Assert.False(game.PlayerBot.p_bPlayerStop);
                game.Tick();
                Assert.True(game.PlayerBot.p_bPlayerStop);
                int nTicks = 0;
                // The loop is capped at 2000 steps so the test cannot hang if the level never
                // restarts.
                while (game.PlayerBot.p_bPlayerStop && nTicks++ < 2000) { game.Tick(); }
                Assert.False(game.PlayerBot.p_bPlayerStop);
                Assert.False(game.PlayerTop.p_bPlayerStop);
                // Fewer marks than after the play so far shows the board was reset for the next
                // level.
                Assert.True(game.Marks() < 80);
                Assert.True(game.Timer);
            }
        }

        [Fact]
        public void ArrowKeyTakesTheBottomPlayerAndEnterHandsItBack() {
            using (var game = new Game()) {
                game.Key(Keys.Up);
                Assert.False(game.PlayerBot.p_bComp);
                int nY = game.PlayerBot.p_nY;
                game.Tick();
                Assert.Equal('U', game.PlayerBot.p_nLKP);
                // One step moves the keyboard-driven player 2 pixels.
                Assert.Equal(nY - 2, game.PlayerBot.p_nY);
                game.Key(Keys.Enter);
                Assert.True(game.PlayerBot.p_bComp);
                Assert.False(game.IsDisposed);
            }
        }

        [Fact]
        public void EnterQuitsWhileTheComputerPlaysTheBottomPlayer() {
            using (var game = new Game()) {
                game.Key(Keys.Enter);
                Assert.True(game.IsDisposed);
            }
        }

        [Fact]
        public void DraggingTheMouseMarksTheDrawnLine() {
            using (var game = new Game()) {
                game.Drag(new Point(40, 100), new Point(80, 120), new Point(80, 160));
                // Either cell beside the first segment's midpoint (60, 110) may hold the mark, but
                // exactly one must.
                Assert.Equal(1, game.Board[60, 110] + game.Board[60, 111]);
                Assert.Equal(1, game.Board[80, 140]);
                game.MoveMouse(new Point(120, 200));
                // The move event still reports the left button, yet the segment's midpoint (100,
                // 180) stays blank, so drawing ended at mouse-up.
                Assert.Equal(0, game.Board[100, 180] + game.Board[100, 181]);
            }
        }

        [Fact]
        public void PlaysOverTheWholeBoardWhenTheFormGrows() {
            using (var game = new Game()) {
                game.ClientSize = new Size(600, 500);
                Assert.True(game.Board.GetLength(0) >= 600 && game.Board.GetLength(1) >= 500);
                Assert.True(game.PlayerTop.p_nX >= 300);
                Assert.Equal(600, game.PlayerBot.p_Gphc.VisibleClipBounds.Width);
                // There are no assertions here; the steps pass if no index falls outside the
                // enlarged board.
                for (int i = 0; i < 100; i++) { game.Tick(); }
            }
        }

        // The space-ahead count and the collision check, from a block at (100, 150), in each direction.
        [Theory]
        [InlineData('R', 1, 0)]
        [InlineData('L', -1, 0)]
        [InlineData('D', 0, 1)]
        [InlineData('U', 0, -1)]
        public void SpaceAheadEndsAtAMarkedTrail(char cDir, int nDX, int nDY) {
            using (var game = new Game()) {
                // The open board gives 18. Note the argument order: 150 comes before 100.
                Assert.Equal(18, game.Call("HowFarInThisDirection", cDir, 150, 100, 0));
                int nEdgeX = 100 + (nDX > 0 ? game.BlockSize : 0) + 5 * nDX;
                int nEdgeY = 150 + (nDY > 0 ? game.BlockSize : 0) + 5 * nDY;
                for (int m = 0; m < game.BlockSize; m++) {
                    // The line spans BlockSize cells across the direction of travel, 5 cells past
                    // the leading edge. For 'R' that is column 105 + BlockSize, rows 150 onward.
                    game.Board[nEdgeX + m * nDY * nDY, nEdgeY + m * nDX * nDX] = 1;
                }
                Assert.Equal(4, game.Call("HowFarInThisDirection", cDir, 150, 100, 0));
            }
        }

        [Theory]
        [InlineData('R', 1, 0)]
        [InlineData('L', -1, 0)]
        [InlineData('D', 0, 1)]
        [InlineData('U', 0, -1)]
        public void BlockCollidesOnlyWithATrailAtItsLeadingEdge(char cDir, int nDX, int nDY) {
            using (var game = new Game()) {
                Assert.False((bool)game.Call("AlreadyBeenHere", cDir, 100, 150));
                // The check itself leaves cell (100, 151) marked.
                Assert.Equal(1, game.Board[100, 151]);
                // For 'R' the edge is column 40 + BlockSize and for 'L' it is column 40. For 'U'
                // and 'D' it is row 40 or 40 + BlockSize, with x one inside the side.
                int nEdgeX = 40 + (nDX > 0 ? game.BlockSize : 0) + (nDX == 0 ? 1 : 0);
                int nEdgeY = 40 + (nDY > 0 ? game.BlockSize : 0) + (nDY == 0 ? 1 : 0);
                // One cell behind the edge lies inside the block, so it must not count as a
                // collision.
                game.Board[nEdgeX - nDX, nEdgeY - nDY] = 1;
                Assert.False((bool)game.Call("AlreadyBeenHere", cDir, 40, 40));
                // Shifting x by 160 puts the same edge cell in front of a block at (200, 40).
                game.Board[nEdgeX + 160, nEdgeY] = 1;
                Assert.True((bool)game.Call("AlreadyBeenHere", cDir, 200, 40));
            }
        }
    }
}
