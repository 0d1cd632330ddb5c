// Stand-in for the XNA Framework 1.0 API (see README): parses one input line of the game host into a frame. Nothing is rasterised.
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A line is space-separated tokens: Keys names held this frame, "left"/"right" mouse buttons,
    /// "mouse=X,Y" to move the pointer, and a last "*N" to run the frame N times. The line "show"
    /// runs no frame. Unknown tokens are named on standard error and ignored.
    /// </summary>
    internal class FrameScript
    {
        public bool IsShow;
        public int Repeat = 1;
        public List<Keys> HeldKeys = new List<Keys>();
        public bool Left;
        public bool Right;
        public bool MouseMoved;
        public int MouseX;
        public int MouseY;

        public static FrameScript Parse(string line)
        {
            FrameScript frame = new FrameScript();
            string[] tokens = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length == 1 && tokens[0] == "show")
            {
                frame.IsShow = true;
                return frame;
            }
            for (int i = 0; i < tokens.Length; i++)
            {
                string token = tokens[i];
                if (!frame.Apply(token, i == tokens.Length - 1))
                {
                    Console.Error.WriteLine("unknown token: " + token);
                }
            }
            return frame;
        }

        private bool Apply(string token, bool isLast)
        {
            int n;
            if (token == "left")
            {
                Left = true;
                return true;
            }
            if (token == "right")
            {
                Right = true;
                return true;
            }
            if (isLast && token.StartsWith("*") && int.TryParse(token.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out n) && n > 0)
            {
                Repeat = n;
                return true;
            }
            if (token.StartsWith("mouse="))
            {
                string[] parts = token.Substring(6).Split(',');
                int x;
                int y;
                if (parts.Length == 2
                    && int.TryParse(parts[0], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out x)
                    && int.TryParse(parts[1], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out y))
                {
                    MouseMoved = true;
                    MouseX = x;
                    MouseY = y;
                    return true;
                }
                return false;
            }
            if (Enum.IsDefined(typeof(Keys), token) && token != "None")
            {
                Keys key = (Keys)Enum.Parse(typeof(Keys), token);
                if (!HeldKeys.Contains(key))
                {
                    HeldKeys.Add(key);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The pointer position carries over from the previous frame unless this line moves it.
        /// </summary>
        public MouseState ApplyTo(MouseState previous)
        {
            int x = MouseMoved ? MouseX : previous.X;
            int y = MouseMoved ? MouseY : previous.Y;
            return new MouseState(x, y, Left ? ButtonState.Pressed : ButtonState.Released, Right ? ButtonState.Pressed : ButtonState.Released);
        }
    }
}
