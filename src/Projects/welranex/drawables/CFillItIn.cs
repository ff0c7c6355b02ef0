/*
 * Runs a borderless, maximized game in which two blocks crawl two pixels per timer tick, painting
 * squares and marking the pixels they cover in CoordinatesHit, a grid indexed [x, y]. Each step
 * paints the block, then AlreadyBeenHere tests its leading edge and, if it is clear, marks the
 * block's outline. Touching a marked pixel stops that player, and once both stop, NextLevel clears
 * the grid and Start deals new colors, a new size and a new layout. Computer players steer with
 * CalculateComputersMove, which probes free space through HowFarInThisDirection. Mouse drags draw
 * lines that are written into the grid as walls.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace DravaVio {
    /// <summary>
    /// Holds all game state; the grid and both players are shared by the timer, keyboard and mouse
    /// handlers, which Windows Forms runs on the UI thread.
    /// </summary>
    public class BrareTro : System.Windows.Forms.Form {
        /// <summary>
        /// One cell per pixel, indexed [x, y]; 1 means blocked by a trail or a mouse line and 0
        /// means free. It is reallocated on load and on resize, and zeroed by InitArray between
        /// levels.
        /// </summary>
        private int[,] CoordinatesHit;
        /// <summary>
        /// Block edge length in pixels. Start rerolls it to 3, 4 or 5 each level, and it sets both
        /// the painted square and the free space the computer demands ahead.
        /// </summary>
        private int m_nSize = 5;
        /// <summary>
        /// Seeds for the player colors (see SetColor). They drift by one step per SetColor call and
        /// stay within 0..255.
        /// </summary>
        private int m_Red = 0;
        private int m_Blue = 0;
        /// <summary>
        /// Per-seed drift steps. SetColor flips the sign when a seed leaves 1..254, so the seeds
        /// bounce back instead of running out of the channel range.
        /// </summary>
        private int m_ChgBlue = -1;
        private int m_ChgRed = 1;
        private System.Windows.Forms.Timer tmrFillTimer;
        /// <summary>
        /// One generator shared by the layout, the colors, computer turns and mouse line colors.
        /// </summary>
        private System.Random randomGenerator = new Random();
        /// <summary>
        /// Top player, number 2. Keys only steer PlayerBot, so this player stays computer-driven.
        /// </summary>
        private CPlayer PlayerTop = new CPlayer();
        /// <summary>
        /// Bottom player, number 1; arrow keys take it over from the computer.
        /// </summary>
        private CPlayer PlayerBot = new CPlayer();
        /// <summary>
        /// True between mouse down and mouse up; only then does MouseMove draw and mark lines.
        /// </summary>
        private bool m_bDrawMode = false;
        /// <summary>
        /// Last mouse position, which is the start point of the next line segment.
        /// </summary>
        private int m_nOldX = 0;
        private int m_nOldY = 0;
        public BrareTro() {
            InitializeComponent();
        }
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }
        /// <summary>
        /// Each tick moves each active player 2 pixels, so the 45 ms interval gives about 22 ticks,
        /// or about 44 pixels, per second.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager a = new System.ComponentModel.ComponentResourceManager(typeof(BrareTro));
            this.tmrFillTimer = new System.Windows.Forms.Timer();
            // 
            // tmrFillTimer
            // 
            this.tmrFillTimer.Interval = 45;
            this.tmrFillTimer.Tick += new System.EventHandler(this.tmrFillTimer_Tick);
            // 
            // BrareTro
            // 
            this.BackColor = System.Drawing.Color.SeaShell;
            this.ClientSize = new System.Drawing.Size(256, 336);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(a.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(0, 0);
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Fill It In";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BrareTro_MouseUp);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BrareTro_MouseMove);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FillItIn_KeyDown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BrareTro_MouseDown);
            this.Load += new System.EventHandler(this.BrareTro_Load);
        }
        /// <summary>
        /// Any exception escaping the message loop is caught here, and the program ends without a
        /// message.
        /// </summary>
        private static void Main() {
            try {
                System.Windows.Forms.Application.Run(new BrareTro());
            }
            catch {
            }
        }
        /// <summary>
        /// Both players start computer-controlled, and each gets its own Graphics from
        /// CreateGraphics, which End disposes. A freshly allocated int array is already all zeros,
        /// so no InitArray call is needed before the first Start.
        /// </summary>
        private void BrareTro_Load(object sender, System.EventArgs e) {
            this.PlayerBot.p_PlayerNo = 1;
            this.PlayerTop.p_PlayerNo = 2;
            this.PlayerTop.p_bComp = true;
            this.PlayerTop.p_bActive = true;
            this.PlayerTop.p_Gphc = CreateGraphics();
            this.PlayerBot.p_Gphc = CreateGraphics();
            this.PlayerBot.p_bActive = true;
            this.PlayerBot.p_bComp = true;
            this.CoordinatesHit = new int[Right, Bottom];
            this.Start();
            this.tmrFillTimer.Enabled = true;
            // Attached only now, so a resize cannot reach the grid or Start before the grid is
            // allocated.
            this.SizeChanged += new System.EventHandler(this.BrareTro_SizeChanged);
        }
        /// <summary>
        /// Rebuilds the drawing surfaces and the grid for the new size and restarts positions and
        /// colors; all trails and marks are discarded.
        /// </summary>
        private void BrareTro_SizeChanged(object sender, System.EventArgs e) {
            this.PlayerTop.p_Gphc = CreateGraphics();
            this.PlayerBot.p_Gphc = CreateGraphics();
            this.CoordinatesHit = new int[Right, Bottom];
            this.Start();
        }
        /// <summary>
        /// Zeros the grid for every x below Width and every y below Height. The first index is x,
        /// matching how every other method reads the grid.
        /// </summary>
        private void InitArray() {
            for (int a = 0; a < Height; a++) {
                for (int b = 0; b < Width; b++) {
                    this.CoordinatesHit[b, a] = 0;
                }
            }
        }
        /// <summary>
        /// Runs after both players stop. The grid is cleared first because Start does not touch it;
        /// then positions are reset, both players are un-stopped, and the timer that DrawRect just
        /// disabled is restarted.
        /// </summary>
        private void NextLevel() {
            this.InitArray();
            this.Start();
            this.PlayerTop.p_bPlayerStop = false;
            this.PlayerBot.p_bPlayerStop = false;
            this.tmrFillTimer.Enabled = true;
        }
        /// <summary>
        /// Rerolls the color seeds (m_Red 120..252, m_Blue 2..252) and the block size (3..5). It
        /// then places both players and clears the screen to the background color.
        /// </summary>
        private void Start() {
	        this.m_Red = randomGenerator.Next(120, 253);
	        this.m_Blue = randomGenerator.Next(2, 253);
	        this.m_nSize = randomGenerator.Next(3,6);
            // Chooses a starting layout in which each case sets both headings and positions. Most
            // cases center both players horizontally, 80 pixels from the top and bottom edges.
            int aRandom = randomGenerator.Next(1, 7);
            if (aRandom == 1) {
                this.PlayerTop.p_nLKP = 'L';
                this.PlayerBot.p_nLKP = 'R';
                this.PlayerTop.p_nX = Right;
                this.PlayerTop.p_nY = 80;
                this.PlayerBot.p_nX = Left;
                this.PlayerBot.p_nY = Bottom - 80;
            }
            if (aRandom == 2) {
                this.PlayerTop.p_nLKP = 'U';
                this.PlayerBot.p_nLKP = 'D';
                this.PlayerTop.p_nX = Right / 2;
                this.PlayerTop.p_nY = 200;
                this.PlayerBot.p_nX = Right / 2;
                this.PlayerBot.p_nY = Bottom - 200;
            }
            if (aRandom == 3) {
                this.PlayerTop.p_nLKP = 'R';
                this.PlayerBot.p_nLKP = 'R';
                this.PlayerTop.p_nX = Right / 2;
                this.PlayerTop.p_nY = 80;
                this.PlayerBot.p_nX = Right / 2;
                this.PlayerBot.p_nY = Bottom - 80;
            }
            if (aRandom == 4) {
                this.PlayerTop.p_nLKP = 'R';
                this.PlayerBot.p_nLKP = 'L';
                this.PlayerTop.p_nX = Right / 2;
                this.PlayerTop.p_nY = 80;
                this.PlayerBot.p_nX = Right / 2;
                this.PlayerBot.p_nY = Bottom - 80;
            }
            if (aRandom == 5) {
                this.PlayerTop.p_nLKP = 'L';
                this.PlayerBot.p_nLKP = 'R';
                this.PlayerTop.p_nX = Right / 2;
                this.PlayerTop.p_nY = 80;
                this.PlayerBot.p_nX = Right / 2;
                this.PlayerBot.p_nY = Bottom - 80;
            }
            if (aRandom == 6) {
                this.PlayerTop.p_nLKP = 'L';
                this.PlayerBot.p_nLKP = 'L';
                this.PlayerTop.p_nX = Right / 2;
                this.PlayerTop.p_nY = 80;
                this.PlayerBot.p_nX = Right / 2;
                this.PlayerBot.p_nY = Bottom - 80;
            }
            if (aRandom == 7) {
                this.PlayerTop.p_nLKP = 'D';
                this.PlayerBot.p_nLKP = 'U';
                this.PlayerTop.p_nX = Right / 2;
                this.PlayerTop.p_nY = 80;
                this.PlayerBot.p_nX = Right / 2;
                this.PlayerBot.p_nY = Bottom - 80;
            }
	        // SetColor runs after the new seeds are set, so the level's first colors derive from
	        // them.
	        this.SetColor();
            Graphics aGraphics = this.CreateGraphics();
	        aGraphics.Clear(Color.SeaShell);
            aGraphics.Dispose();
        }

        /// <summary>
        /// Keys act only while the timer runs. Any arrow key takes the bottom player off computer
        /// control and turns it. Enter hands control back to the computer, or closes the form if
        /// the computer already had it.
        /// </summary>
        private void FillItIn_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            if (this.tmrFillTimer.Enabled) {
                if (e.KeyCode == System.Windows.Forms.Keys.Down) {
                    this.PlayerBot.p_bComp = false;
                    this.GoDown(this.PlayerBot);
                }
                if (e.KeyCode == System.Windows.Forms.Keys.Up) {
                    this.PlayerBot.p_bComp = false;
                    this.GoUp(this.PlayerBot);
                }
                if (e.KeyCode == System.Windows.Forms.Keys.Left) {
                    this.PlayerBot.p_bComp = false;
                    this.GoLeft(this.PlayerBot);
                }
                if (e.KeyCode == System.Windows.Forms.Keys.Right) {
                    this.PlayerBot.p_bComp = false;
                    this.GoRight(this.PlayerBot);
                }
                if (e.KeyCode == System.Windows.Forms.Keys.Enter) {
                    this.tmrFillTimer.Enabled = true;
                    if (this.PlayerBot.p_bComp) {
                        this.End();
                    } else {
                        this.PlayerBot.p_bComp = true;
                    }
                }

            }
        }
        /// <summary>
        /// FromArgb(r, g, b) makes the bottom player (20, m_Red, m_Blue) and the top player (245,
        /// m_Blue, m_Red), so the two always differ in red. Afterwards one of the two seeds, chosen
        /// at random, moves by its step.
        /// </summary>
        private void SetColor() {
            this.PlayerBot.p_Clr = Color.FromArgb(20, this.m_Red, this.m_Blue);
            this.PlayerTop.p_Clr = Color.FromArgb(245, this.m_Blue, this.m_Red);
        
            int rn = randomGenerator.Next(1, 3);
            switch(rn) {
                case 1:
                    this.m_Red += this.m_ChgRed;
                    // Example: m_Red 254 with step +1 becomes 255, which is above 254, so the step
                    // flips to -1 and the next change brings it back to 254. 255 is still a valid
                    // channel value.
                    if ((this.m_Red > 254) || (this.m_Red < 1)) {
                        this.m_ChgRed = this.m_ChgRed * -1;
                    }
                    break;
                case 2:
                    this.m_Blue += this.m_ChgBlue;			
                    if ((this.m_Blue > 254) || (this.m_Blue < 1)) {
                        this.m_ChgBlue = this.m_ChgBlue * -1;
                    }
                    break;
            }
        }
	    #region marking points by character number corresponds to direction it will travel when it moves

        /// <summary>
        /// Gets a boolean to determine if players block overlaps previous line, if it doesn't then it marks the line with 1
        /// </summary>
        private Boolean AlreadyBeenHere(char LastKeyPressed,int nXCord,int nYCord) {
            // For a horizontal move it scans one column at the block's leading edge (x + m_nSize
            // going right, x going left) over rows y+1 to y+m_nSize-2; for example, y 100 with
            // size 5 gives rows 101..103. Vertical moves scan a row the same way. On a straight
            // run the leading edge lies beyond the outline marked on the previous step, so a block
            // never hits its own trail. The outline is marked only when nothing is hit.
            int nAdd = 1;
            if ((LastKeyPressed == 'R') || (LastKeyPressed == 'L')) {
                int nXValue = nXCord;
                if (LastKeyPressed == 'R') {
                    nXValue = nXValue + this.m_nSize;
                }
                // Near the bottom edge the start row is pinned to Height - 1 and nAdd drops to 0.
                // The bounds check then stops the loop after that single row.
                if ((nYCord >= Height) || (nYCord == Height - 2)) {
                    nYCord = Height - 1;
                    nAdd = 0;
                }
                for (int m = nYCord + nAdd; m < nYCord + (this.m_nSize - nAdd); m++) {
                    // Leaving the grid ends the scan, so cells beyond the edge count as free.
                    if ((nXValue <= Width - 1) && (m <= Height - 1) && (nXValue >= 0) && (m >= 0)) {
                        if (this.CoordinatesHit[nXValue, m] == 1) {
                            return true;
                        }
                    } else {
                        break;
                    }
                }
            } else if ((LastKeyPressed == 'D') || (LastKeyPressed == 'U')) {
                int nYValue = nYCord;
                if (LastKeyPressed == 'D') {
                    nYValue = nYValue + this.m_nSize;
                }
                if ((nXCord >= Width) || (nXCord == Width - 2)) {
                    nXCord = Width - 1;
                    nAdd = 0;
                }
                for (int m = nXCord + nAdd; m < nXCord + (this.m_nSize - nAdd); m++) {
                    if ((m <= Width - 1) && (nYValue <= Height - 1) && (m >= 0) && (nYValue >= 0)) {
                        if (this.CoordinatesHit[m, nYValue] == 1) {
                            return true;
                        }
                    } else {
                        break;
                    }
                }
            }
            // A heading other than R, L, U or D skips both scans and lands here, so the outline is
            // still marked and no collision is reported.
            this.MarkOutLineBlock(nXCord, nYCord, m_nSize);
            return false;
        }

        /// <summary>
        /// Sets one cell to 1. Coordinates outside the grid are ignored, so outlines can run past
        /// the edges.
        /// </summary>
        private void TurnOnCoordinate(int nX, int nY) {
            if (nX <= Width - 1 && nY <= Height - 1) {
                if (nX >= 0 && nY >= 0) {
                    CoordinatesHit[nX, nY] = 1;
                }
            }
        }

        /// <summary>
        /// Marks the outline of a block as visited
        /// </summary>
        private void MarkOutLineBlock(int X, int Y, int nSize) {
            // Marks rows Y+1 to Y+nSize. Each row gets the left edge X, the right edge X+nSize and
            // the two diagonal points X+m and X+nSize-m, and the first and last rows also get
            // X+1..X+nSize. Example, nSize 3 at (10,20): rows 21, 22 and 23 each end up with
            // columns 10..13, because in row 22 the diagonals meet.
            int nYNum = Y;
            int nXNum = X;
            int nXNumAdd = X + nSize;
            for (int m = 0; m < nSize; m++) {
                nYNum += 1;
                TurnOnCoordinate(nXNum, nYNum);
                TurnOnCoordinate(nXNum + m, nYNum);
                TurnOnCoordinate(nXNumAdd - m, nYNum);
                TurnOnCoordinate(nXNumAdd, nYNum);
                if ((m == 0) || (m == nSize - 1)) {
                    int nXNum2 = X;
                    for (int m2 = 0; m2 < nSize; m2++) {
                        nXNum2 += 1;
                        TurnOnCoordinate(nXNum2, nYNum);
                    }
                }
            }
        }
	    #endregion
	    #region drawing, gets player off the screen, giving last key pressed by for gets players new position by character appended to LastKeyPressed, but doesn't draw the rect
        /// <summary>
        /// Draws the rect. This is where the collision detection happens
        /// </summary>
        private void DrawRect(CPlayer Player) {
            // Paints first, then tests and marks, so a player that hits something still shows its
            // final square. When the second player stops, the timer is turned off and NextLevel
            // starts the next round within this same call. Stopped players are skipped, which also
            // makes the second DrawRect of a wrapping step do nothing after a hit.
            if (!Player.p_bPlayerStop) {
	            Player.p_Gphc.FillRectangle(new SolidBrush(Player.p_Clr), Player.p_nX, Player.p_nY, m_nSize, m_nSize);
	            if (AlreadyBeenHere(Player.p_nLKP, Player.p_nX, Player.p_nY)) {
		            Player.p_bPlayerStop = true;
		            if (this.PlayerBot.p_bPlayerStop && this.PlayerTop.p_bPlayerStop) {
			            this.tmrFillTimer.Enabled = false;
			            this.NextLevel();
		            }
	            }
            }
        }
        /// <summary>
        /// Advances 2 pixels. Once past the right edge, the block is drawn and collision-checked at
        /// the overshoot position, then wrapped to x 0 and drawn again. Example, Right 1024: x 1023
        /// becomes 1025, is drawn there, then drawn again at 0.
        /// </summary>
        private void DrawRectRight(CPlayer Player) {
            Player.p_nX = Player.p_nX + 2;
            if (Player.p_nX > this.Right) {
                this.DrawRect(Player);
                Player.p_nX = 0;
            }
            this.DrawRect(Player);
        }
        /// <summary>
        /// Mirror of DrawRectRight: below x 0 it draws at the negative position, then wraps to
        /// Right.
        /// </summary>
        private void DrawRectLeft(CPlayer Player) {
            Player.p_nX = Player.p_nX - 2;
            if (Player.p_nX < 0) {
                this.DrawRect(Player);
                Player.p_nX = Right;
            }
            this.DrawRect(Player);
        }
        /// <summary>
        /// Wraps to Bottom once y goes negative, drawing at both positions like the horizontal
        /// moves.
        /// </summary>
        private void DrawRectUp(CPlayer Player) {
            Player.p_nY = Player.p_nY - 2;
            if (Player.p_nY < 0) {
                DrawRect(Player);
                Player.p_nY = Bottom;
            }
            this.DrawRect(Player);
        }
        /// <summary>
        /// Wraps on the block's bottom edge rather than its top. With Bottom 768 and size 5, y 762
        /// becomes 764, giving 769 &gt; 768, so it draws at 764 and again at 0.
        /// </summary>
        private void DrawRectDown(CPlayer Player) {
            Player.p_nY = Player.p_nY + 2;
            if ((Player.p_nY + m_nSize) > this.Bottom) {
                DrawRect(Player);
                Player.p_nY = 0;
            }
            this.DrawRect(Player);
        }
	    #endregion
        /// <summary>
        /// The bottom player goes first: a computer move is planned, then one 2-pixel step is drawn
        /// in the current heading. The refs pass the player's own fields, so any turn offset
        /// written by CalculateComputersMove is already in place when the step is drawn.
        /// </summary>
        private void tmrFillTimer_Tick(object sender, System.EventArgs e) {
            if (this.PlayerBot.p_bComp) {
                this.PlayerBot.p_nLKP = this.CalculateComputersMove(this.PlayerBot, this.PlayerBot.p_nLKP, ref this.PlayerBot.p_nY, ref this.PlayerBot.p_nX, ref this.PlayerBot.p_bQuickChange);
            }
            switch (this.PlayerBot.p_nLKP) {
                case 'R':
                    this.DrawRectRight(PlayerBot);
                    break;

                case 'L':
                    this.DrawRectLeft(PlayerBot);
                    break;

                case 'U':
                    this.DrawRectUp(PlayerBot);
                    break;

                case 'D':
                    this.DrawRectDown(PlayerBot);
                    break;
            }
            // The top player re-plans, and the colors drift, only while the bottom player is
            // computer-controlled or still moving. If a keyboard-controlled bottom player has
            // stopped, the top player keeps moving in its last heading.
            if (PlayerBot.p_bComp || !PlayerBot.p_bPlayerStop) {
	            this.SetColor();
	            this.PlayerTop.p_nLKP = this.CalculateComputersMove(this.PlayerTop, this.PlayerTop.p_nLKP, ref this.PlayerTop.p_nY, ref this.PlayerTop.p_nX, ref this.PlayerTop.p_bQuickChange);
            }
            switch (this.PlayerTop.p_nLKP) {
                case 'R':
                    this.DrawRectRight(PlayerTop);
                    break;

                case 'L':
                    this.DrawRectLeft(PlayerTop);
                    break;

                case 'U':
                    this.DrawRectUp(PlayerTop);
                    break;

                case 'D':
                    this.DrawRectDown(PlayerTop);
                    break;
            }
        }

        /// <summary>
        /// Disposes both players' drawing surfaces before closing, so nothing may draw through them
        /// afterwards.
        /// </summary>
        private void End() {
            this.PlayerBot.p_Gphc.Dispose();
            this.PlayerTop.p_Gphc.Dispose();
            this.Close();
        }
        #region Calculating computers move
        /// <summary>
        /// Caculates the computers move
        /// </summary>
        /// <param name="cDir">A charactor with value U,D,R,L</param>
        /// <param name="nYValue">The row, or Y Coordinate</param>
        /// <param name="nXValue">The column, or X Coordinate</param>
        /// <param name="bQuickChange">A flag that forces the computer to change direction even if there is room</param>
        /// <returns>A new direction</returns>
        private char CalculateComputersMove(CPlayer Player, char cDir, ref int nYValue, ref int nXValue, ref int bQuickChange) {
            // Keeps the heading while enough space lies ahead; otherwise it turns perpendicular
            // toward the side with more room, with ties going left for vertical headings and down
            // for horizontal ones. If neither side has more than one block length of room, the
            // heading is kept. On a turn it shifts the position and draws one step in the new
            // heading here, so together with the tick's own step the player moves two steps in
            // that tick.
            int nBlockSize = this.m_nSize;
            Boolean bNeedNewDirection = false;
            char cOldDir = cDir;
            if (cDir == 'U') {
                int nSizeAvailable = this.HowFarInThisDirection('U', nYValue, nXValue, 0);
                if (nSizeAvailable < nBlockSize) {
                    bNeedNewDirection = true;
                }
                // bQuickChange 1 forces the vertical headings U and D to turn even with room
                // ahead; 2 does the same for R and L.
                if (bQuickChange == 1) {
                    bNeedNewDirection = true;
                }
                if (bNeedNewDirection) {
                    // Rerolls the quick-change mode, which happens only here and in the L branch.
                    // From 0 it becomes 1 with a chance of 1 in 5 (Next(1, 6) yields 1..5) and 2
                    // otherwise. From 1 or 2, a roll of 1..7 sets 0, 1 or 2 on 1, 2 or 3, and
                    // keeps the mode on 4..7.
                    if (bQuickChange == 0) {
                        if (randomGenerator.Next(1, 6) == 2) {
                            bQuickChange = 1;
                        } else {
                            bQuickChange = 2;
                        }
                    } else {
                        int nRandom = randomGenerator.Next(1, 8);
                        if (nRandom == 2) {
                            bQuickChange = 1;
                        }
                        if (nRandom == 1) {
                            bQuickChange = 0;
                        }
                        if (nRandom == 3) {
                            bQuickChange = 2;
                        }
                    }
                    int nSizeLeft = this.HowFarInThisDirection('L', nYValue, nXValue, 0);
                    int nSizeRight = this.HowFarInThisDirection('R', nYValue, nXValue, 0);
                    // Turning needs more than one block length of room on at least one side. Only
                    // when both sides exceed eight block lengths is the side picked at random;
                    // otherwise the larger side wins.
                    if (nSizeLeft > m_nSize || nSizeRight > m_nSize) {
                        if (nSizeLeft > (m_nSize * 8) && nSizeRight > (m_nSize * 8)) {
                            if (randomGenerator.Next(1, 3) == 2) {
                                cDir = 'R';
                            } else {
                                cDir = 'L';
                            }
                        } else if (nSizeRight > nSizeLeft) {
                            cDir = 'R';
                        } else {
                            cDir = 'L';
                        }
                    }
                }
            } else if (cDir == 'D') {
                int nYthisValue = nYValue;
                // Within one block of the bottom edge the required space doubles; with size 5 it
                // needs 10 free pixels ahead to keep going down.
                if (nYValue > (this.Height - 1 - m_nSize)) {
                    nBlockSize = this.m_nSize + nBlockSize;
                }
                int nSizeAvailable = this.HowFarInThisDirection('D', nYthisValue, nXValue, 0);
                if (nSizeAvailable < nBlockSize) {
                    bNeedNewDirection = true;
                }
                if (bQuickChange == 1) {
                    bNeedNewDirection = true;
                }
                if (bNeedNewDirection) {
                    int nSizeLeft = this.HowFarInThisDirection('L', nYValue, nXValue, 0);
                    int nSizeRight = this.HowFarInThisDirection('R', nYValue, nXValue, 0);
                    if (nSizeLeft > m_nSize || nSizeRight > m_nSize) {
                        if (nSizeLeft > (m_nSize * 8) && nSizeRight > (m_nSize * 8)) {
                            if (randomGenerator.Next(1, 3) == 2) {
                                cDir = 'R';
                            } else {
                                cDir = 'L';
                            }
                        } else if (nSizeRight > nSizeLeft) {
                            cDir = 'R';
                        } else {
                            cDir = 'L';
                        }
                    }
                }
            } else if (cDir == 'R') {
                int nXValueExtraSize = nXValue;
                // Same doubling near the right edge; with Width 1024 and size 5 it applies for x
                // above 1018.
                if (nXValue > this.Width - 1 - m_nSize) {
                    nBlockSize = m_nSize + nBlockSize;
                }
                int nSizeAvailable = this.HowFarInThisDirection('R', nYValue, nXValueExtraSize, 0);
                if (nSizeAvailable < nBlockSize) {
                    bNeedNewDirection = true;
                }
                if (bQuickChange == 2) {
                    bNeedNewDirection = true;
                }
                if (bNeedNewDirection) {
                    int nSizeUp = this.HowFarInThisDirection('U', nYValue, nXValue, 0);
                    int nSizeDown = this.HowFarInThisDirection('D', nYValue, nXValue, 0);
                    if (nSizeUp > m_nSize || nSizeDown > m_nSize) {
                        if (nSizeUp > (m_nSize * 8) && nSizeDown > (m_nSize * 8)) {
                            if (randomGenerator.Next(1, 3) == 2) {
                                cDir = 'U';
                            } else {
                                cDir = 'D';
                            }
                        } else if (nSizeUp > nSizeDown) {
                            cDir = 'U';
                        } else {
                            cDir = 'D';
                        }
                    }
                }
            } else if (cDir == 'L') {
                // No edge doubling here. L is the other branch that rerolls bQuickChange, using
                // only the 1..7 roll.
                int nSizeAvailable = this.HowFarInThisDirection('L', nYValue, nXValue, 0);
                if (nSizeAvailable < nBlockSize) {
                    bNeedNewDirection = true;
                }
                if (bQuickChange == 2) {
                    bNeedNewDirection = true;
                }
                if (bNeedNewDirection) {
                    int nRandom = randomGenerator.Next(1, 8);
                    if (nRandom == 2) {
                        bQuickChange = 1;
                    }
                    if (nRandom == 1) {
                        bQuickChange = 0;
                    }
                    if (nRandom == 3) {
                        bQuickChange = 2;
                    }
                    int nSizeUp = this.HowFarInThisDirection('U', nYValue, nXValue, 0);
                    int nSizeDown = this.HowFarInThisDirection('D', nYValue, nXValue, 0);
                    if (nSizeUp > m_nSize || nSizeDown > m_nSize) {
                        if (nSizeUp > (m_nSize * 8) && nSizeDown > (m_nSize * 8)) {
                            if (randomGenerator.Next(1, 3) == 2) {
                                cDir = 'U';
                            } else {
                                cDir = 'D';
                            }
                        } else if (nSizeUp > nSizeDown) {
                            cDir = 'U';
                        } else {
                            cDir = 'D';
                        }
                    }
                }
            }
            // On a turn from the other axis, the position first shifts by m_nSize - 2, so that
            // with the step drawn next the new block clears the old one. Example: size 5, y 100
            // turning down gives 103, then 105, just below the square painted at rows 100..104.
            if (cDir != cOldDir) {
                if (cDir == 'D') {
                    if (cOldDir == 'L' || cOldDir == 'R') {
                        nYValue = nYValue + (this.m_nSize - 2);
                    }
                    DrawRectDown(Player);
                }
                if (cDir == 'U') {
                    if (cOldDir == 'R' || cOldDir == 'L') {
                        nYValue = nYValue - (this.m_nSize - 2);
                    }
                    DrawRectUp(Player);
                }
                if (cDir == 'L') {
                    if (cOldDir == 'U' || cOldDir == 'D') {
                        nXValue = nXValue - (this.m_nSize - 2);
                    }
                    DrawRectLeft(Player);
                }
                if (cDir == 'R') {
                    if (cOldDir == 'U' || cOldDir == 'D') {
                        nXValue = nXValue + (this.m_nSize - 2);
                    }
                    DrawRectRight(Player);
                }                
            }
            return cDir;
        }

        /// <summary>
        /// Gets block size available in any given direction.
        /// </summary>
        /// <example>
        /// HowFarInThisDirection('U', 10, 10, 0)
        ///	</example> 
        /// <returns>Block size available</returns>
        private int HowFarInThisDirection(char cDirection, int nYCord, int nXCord, int nWidth) {
            // Counts how many single-pixel steps, at most 18, the block can take before a slice of
            // width nWidth meets a marked cell. nWidth 0 means the current block size, and every
            // call passes 0. On each step nYAddSubtract is added to x and nXAddSubtract to y, and
            // R and D start from the block's far edge. Example, R from x 100 with width 5: probing
            // starts at column 106, and a mark at column 109 within rows y..y+4 returns 3.
            if(nWidth == 0) {
                nWidth = this.m_nSize;
            }
            int nYAddSubtract = 1;
            if(cDirection == 'D' || cDirection == 'U') {
                nYAddSubtract = 0;
            }
            if(cDirection == 'L') {
                nYAddSubtract = -1;
            }
            int nXAddSubtract = 1;
            if(cDirection == 'L' || cDirection == 'R') {
                nXAddSubtract = 0;
            }
            if (cDirection == 'U') {
                nXAddSubtract = -1;
            }
            int nSizeAvailable = 0;
            if (cDirection == 'R') {
                nXCord = nXCord + nWidth;
            }
            if (cDirection == 'D') {
                nYCord = nYCord + nWidth;
            }
            for (int m = 0; m < 18; m++) {
                nXCord = nXCord + nYAddSubtract;
                nYCord = nYCord + nXAddSubtract;
	            if (cDirection == 'R' || cDirection == 'L') {
		            // Wraps like the movement does: going right past Width - 1 - nWidth restarts
		            // at column 0, and below 0 restarts at the last column, so space is counted
		            // across the edge.
		            if (nXCord > Width - 1 - nWidth && cDirection == 'R') {
			            nXCord = 0;
		            }
                    if (nXCord < 0) {
                        nXCord = Width - 1;
                    }
                    for (int nIndexY = nYCord; nIndexY < nYCord + nWidth; nIndexY++) {
        			    // A slice that runs off the grid stops being checked at the edge, and that
        			    // step still counts as free.
        			    if (nXCord <= Width - 1 && nIndexY <= Height - 1 && nXCord >= 0 && nIndexY >= 0) {
				            if (this.CoordinatesHit[nXCord, nIndexY] == 1) {
					            return nSizeAvailable;
				            }
			            } else {break;}
		            }
	            } else {
		            if (nYCord > (Height - 1 - nWidth) && cDirection=='D') {
			            nYCord = 0;
		            }
                    if (nYCord < 0) {
                        nYCord = Height - 1;
                    }
		            for (int nIndexX = nXCord; nIndexX < nXCord + nWidth; nIndexX++) {
			            if (nYCord <= Height - 1 && nIndexX <= Width - 1 && nIndexX>= 0 && nYCord >= 0) {
				            if (this.CoordinatesHit[nIndexX, nYCord] == 1) {
					            return nSizeAvailable;
				            }
			            } else {break;}
		            }
	            }
	            nSizeAvailable = nSizeAvailable + 1;
            }
        	return nSizeAvailable;
        }
        #endregion
        #region Changing player direction of travel grabbed by key press only
        /// <summary>
        /// Keyboard turn: only the heading and the m_nSize - 2 offset change here. The move itself
        /// is drawn on the next tick, which gives the same placement as a computer turn. Reversing
        /// direction applies no offset.
        /// </summary>
        private void GoDown(CPlayer Player) {
            if ((Player.p_nLKP == 'L') || (Player.p_nLKP == 'R')) {
                Player.p_nY = Player.p_nY + (m_nSize - 2);
            }
	        Player.p_nLKP = 'D';
        }

        /// <summary>
        /// Shifts up by m_nSize - 2 when leaving a horizontal heading. Size 5 at y 100 gives 97,
        /// then 95 after the next step, so the new block sits just above the old one.
        /// </summary>
        private void GoUp(CPlayer Player) {
            if ((Player.p_nLKP == 'R') || (Player.p_nLKP == 'L')) {
                Player.p_nY = Player.p_nY - (m_nSize - 2);
            }
	        Player.p_nLKP = 'U';
        }

        /// <summary>
        /// The left-turn offset from a vertical heading mirrors GoUp on the x axis.
        /// </summary>
        private void GoLeft(CPlayer Player) {
            if ((Player.p_nLKP == 'D') || (Player.p_nLKP == 'U')) {
                Player.p_nX = Player.p_nX - (m_nSize - 2);
            }
	        Player.p_nLKP = 'L';
        }

        /// <summary>
        /// The right-turn offset from a vertical heading mirrors GoDown on the x axis.
        /// </summary>
        private void GoRight(CPlayer Player) {
            if ((Player.p_nLKP == 'D') || (Player.p_nLKP == 'U')) {
                Player.p_nX = Player.p_nX + (m_nSize - 2);
            }
            Player.p_nLKP = 'R';
        }
	    #endregion

        #region Mouse events
        /// <summary>
        /// Starts a stroke at the press point and makes sure the timer is running.
        /// </summary>
        private void BrareTro_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
            this.m_bDrawMode = true;
            this.tmrFillTimer.Enabled = true;
            this.m_nOldX = e.X;
            this.m_nOldY = e.Y;
        }
        private void BrareTro_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
            // Only points with x from 1 to Right - 1 and y from 1 to Bottom - 1 are handled.
            if (e.X <= Right - 1 && e.Y <= Bottom - 1) {
                if (e.Y >= 1 && e.X >= 1) {
                    if(this.m_bDrawMode) {
                        // A purely vertical move goes to DrawStraightDown, because the slope
                        // computed below divides by the x difference.
                        if(m_nOldX == e.X) {
                            this.DrawStraightDown(m_nOldX, e.X, m_nOldY, e.Y);
                            m_nOldX = e.X;
                            m_nOldY = e.Y;
                            return;
                        }
                        // Each segment gets a randomly picked color; the grid records only that
                        // the pixels are blocked.
                        Graphics tmpGraphics = this.CreateGraphics();
                        int nColor = randomGenerator.Next(1,8);
                        Color clrPlayer = Color.SpringGreen;
                        switch(nColor) {
                            case 1:
                                clrPlayer = Color.SkyBlue;
                                break;
                            case 2:
                                clrPlayer = Color.Red;
                                break;
                            case 3:
                                clrPlayer = Color.Turquoise;
                                break;
                            case 4:
                                clrPlayer = Color.Violet;
                                break;
                            case 5:
                                clrPlayer = Color.MediumOrchid;
                                break;
                            case 6:
                                clrPlayer = Color.Orange;
                                break;
                            case 7:
                                clrPlayer = Color.DeepPink;
                                break;
                            case 8:
                                clrPlayer = Color.DarkOliveGreen;
                                break;
                        }
                        Pen pn = new Pen(clrPlayer);
                        tmpGraphics.DrawLine(pn, m_nOldX, m_nOldY, e.X, e.Y);
                        float nY = m_nOldY;
		                float nX = m_nOldX;
		                float nX2 = e.X;
		                float nY2 = e.Y;
		                // Orders the endpoints left to right so the loop can always step x upward.
		                if (nX2 < nX) {
                             nY = e.Y;
                             nX = e.X;
                             nX2 = m_nOldX;
                             nY2 = m_nOldY;
		                }
                        float nYDiff = (nY2 - nY);
                        float nXDiff = (nX2 - nX);
                        // The axis with the larger difference steps by the ratio of the
                        // differences, and the other axis steps by one. Example, (10,10) to
                        // (20,5): dx 10 and dy -5 give an x step of -2 and a y step of 1, flipped
                        // below to an x step of 2 and a y step of -1. The loop then marks (10,9),
                        // (12,8), (14,7), (16,6) and (18,5).
                        if (nYDiff > nXDiff) {
                            nYDiff = (nYDiff * 1.0f / nXDiff);
                            nXDiff = 1;
                        } else {
                            nXDiff = (nXDiff * 1.0f / nYDiff);
                            nYDiff = 1;
                        }
                        // A negative x step arises only in the else branch when dy is negative.
                        // Flipping both signs keeps x increasing while y still heads toward the
                        // end point.
                        if (nXDiff < 0) {
                            nXDiff = nXDiff * -1;
                            nYDiff = nYDiff * -1;
                        }                        
                        for(float iterator = nX; iterator < nX2; iterator = iterator + nXDiff) {
                            nY = nY + nYDiff;
                            if (iterator > nX2) {break;}
                            // Marks that land outside the grid throw and are swallowed, so the
                            // on-screen line is unaffected.
                            try {
                                this.CoordinatesHit[(int)iterator, (int)nY] = 1;
                            } catch {}
                        }
                        // The segment's end becomes the next start, so a drag marks a connected
                        // chain of segments.
                        m_nOldX = e.X;
                        m_nOldY = e.Y;
                        tmpGraphics.Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Handles a vertical segment: it draws the line and marks column NewX from the smaller y
        /// up to, but not including, the larger one. Writes outside the grid are swallowed.
        /// </summary>
        private void DrawStraightDown(int OldX, int NewX, int OldY, int NewY) {
            Graphics tmpGraphics = this.CreateGraphics();
            int nColor = randomGenerator.Next(1,8);
            Color clrPlayer = Color.SpringGreen;
            switch(nColor) {
                case 1:
                    clrPlayer = Color.SkyBlue;
                    break;
                case 2:
                    clrPlayer = Color.Red;
                    break;
                case 3:
                    clrPlayer = Color.Turquoise;
                    break;
                case 4:
                    clrPlayer = Color.Violet;
                    break;
                case 5:
                    clrPlayer = Color.MediumOrchid;
                    break;
                case 6:
                    clrPlayer = Color.Orange;
                    break;
                case 7:
                    clrPlayer = Color.DeepPink;
                    break;
                case 8:
                    clrPlayer = Color.DarkOliveGreen;
                    break;
            }
            Pen pn = new Pen(clrPlayer);
            tmpGraphics.DrawLine(pn, OldX, OldY, NewX, NewY);	

            if (NewY < OldY) {
                int nTemp = NewY;
                NewY = OldY;
                OldY = nTemp;
            }
            for(int nIterator = OldY; nIterator < NewY; nIterator++) {
                try {
                    this.CoordinatesHit[NewX, nIterator] = 1;
                } catch {}
            }
        }
        /// <summary>
        /// Ends the stroke; later moves draw nothing until the next press.
        /// </summary>
        private void BrareTro_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
            this.m_bDrawMode = false;
        }
        #endregion

    }
}
