using UnityEngine;

namespace BBreaker.Function
{
    /// <summary>
    /// This class is a switch that allows objects to pop directionally.
    /// </summary>
    public class Warp : Function
    {
        /// <summary>
        /// This enumerator is a parameter used to specify the type of switch.
        /// </summary>
        public enum WarpType
        {
            In = 0,     // Entry objects
            Out,        // Output object  
        }

        // Designates the warp type. 
        public WarpType m_warpType;

        public override void OnTrigger(BrickPlayBoard playBoard, Ball ball)
        {
            // Exception handling
            if (WarpType.Out == m_warpType || null == ball)
            {
                return;
            }

            // Ball out from current warp
            playBoard.WarpOut(ball, m_owner);
        }
    }   // public class Warp : Function
}   // namespace BBreaker.Function
