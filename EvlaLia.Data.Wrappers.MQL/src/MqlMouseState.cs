/*
 * Holds mouse button and modifier key states and packs them into a single bit mask.
 */
namespace EvlaLia.Data.Wrappers.MQL
{
    public class MqlMouseState
    {
        public bool LeftButton;
        public bool RightButton;
        public bool MiddleButton;
        public bool MouseKey1;
        public bool MouseKey2;
        public bool ShiftKey;
        public bool ControlKey;
            
        public uint BitMask
        {
            get
            {
                // Bits are: left 0x1, right 0x2, Shift 0x4, Control 0x8, middle 0x10, MouseKey1
                // 0x20, MouseKey2 0x40. The field order differs from the bit order, so left plus
                // Shift gives 0x5.
                uint result = 0x0;

                if (LeftButton) result |= 0x1;
                if (RightButton) result |= 0x2;
                if (MiddleButton) result |= 0x10;
                if (MouseKey1) result |= 0x20;
                if (MouseKey2) result |= 0x40;
                if (ShiftKey) result |= 0x4;
                if (ControlKey) result |= 0x8;

                return result;
            }
        }
    }
}
