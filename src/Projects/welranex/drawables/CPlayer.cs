/*
 * Holds one player's mutable state: heading letter, position, color, drawing surface, the stop and
 * computer-control flags, and the quick-change mode. The game form reads and writes these public
 * fields directly.
 */
using System.Drawing;

namespace DravaVio {
    /// <summary>
    /// Summary description for Player. WHERE THE PLAYER'S CURRENT STATE IS STORED
    /// </summary>
    public class CPlayer {
        public int p_PlayerNo;
        /// <summary>
        /// One of 'U', 'D', 'L' or 'R'. The blank default matches none of them, so the player does
        /// not move.
        /// </summary>
        public char p_nLKP;
        public Graphics p_Gphc;
        public bool p_bPlayerStop;
        public int p_bQuickChange;
        public bool p_bComp;
        public int p_nY;
        public int p_nX;
        public Color p_Clr;
        public int p_nTotalScore;
        public int p_nScore;
        public int p_nWins;
        public bool p_bActive;

        public CPlayer() {
            p_PlayerNo = 0;
            p_bComp = false;
            p_nLKP = ' ';
            p_bPlayerStop = false;
            p_bQuickChange = 0;
            p_nY = 0;
            p_nX = 0;
            p_nTotalScore = 0;
            p_nScore = 0;
            p_nWins = 0;
            p_bActive = false;
        }
       

    }
}
