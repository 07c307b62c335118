// Stand-in for an Xbox 360 pad on machines that have none: an SDL virtual game controller,
// attached inside the game's own process, whose buttons and axes are set from lines such as
// "a 1", "a 0", "leftx -0.5" or "righttrigger 1" (sticks -1 to 1 with up positive, triggers 0
// to 1). MonoGame reads it as the pad on PlayerIndex.One.
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;

namespace VirtualPad
{
    public class VirtualPad : GameComponent
    {
        const string SDL = "libSDL2-2.0.so.0";
        [DllImport(SDL)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(SDL)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(SDL)] static extern void SDL_JoystickUpdate();

        // SDL's game controller order.
        static readonly string[] buttons = { "a", "b", "x", "y", "back", "guide", "start", "leftstick", "rightstick",
            "leftshoulder", "rightshoulder", "dpup", "dpdown", "dpleft", "dpright" };
        static readonly string[] axes = { "leftx", "lefty", "rightx", "righty", "lefttrigger", "righttrigger" };

        IntPtr joystick;
        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();

        /// <summary>
        /// Attaches the controller; the game's constructor must have initialised SDL.
        /// </summary>
        public VirtualPad(Game game) : base(game)
        {
            joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, axes.Length, buttons.Length, 0));
            Set("lefttrigger", 0);
            Set("righttrigger", 0);
        }

        /// <summary>
        /// Sets one button (0 or 1) or axis; returns false for a name the pad does not have.
        /// </summary>
        public bool Set(string name, float value)
        {
            int button = Array.IndexOf(buttons, name), axis = Array.IndexOf(axes, name);
            if (button >= 0)
                SDL_JoystickSetVirtualButton(joystick, button, (byte)(value != 0 ? 1 : 0));
            else if (axis >= 4)
                SDL_JoystickSetVirtualAxis(joystick, axis, (short)MathHelper.Clamp(-32768 + value * 65535, -32768, 32767));
            else if (axis >= 0)
                SDL_JoystickSetVirtualAxis(joystick, axis, (short)MathHelper.Clamp((axis % 2 == 1 ? -value : value) * 32767, -32768, 32767));
            else
                return false;
            SDL_JoystickUpdate();
            return true;
        }

        /// <summary>
        /// Takes a line such as "a 1" and sets the pad from it; a line it cannot read is reported.
        /// </summary>
        public void Apply(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            float value;
            if (words.Length != 2 || !float.TryParse(words[1], System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out value) || !Set(words[0], value))
                Console.Error.WriteLine("pad: skipped '" + line + "' (names: " + string.Join(" ", buttons) + " " + string.Join(" ", axes) + ")");
        }

        public override void Update(GameTime gameTime)
        {
            string line;
            while (lines.TryDequeue(out line))
                Apply(line);
        }

        static void Main(string[] args)
        {
            using (Tree.ArborVitae game = new Tree.ArborVitae())
            {
                VirtualPad pad = new VirtualPad(game);
                game.Components.Add(pad);
                Thread input = new Thread(() =>
                {
                    string line;
                    while ((line = Console.ReadLine()) != null)
                        pad.lines.Enqueue(line);
                });
                input.IsBackground = true;
                input.Start();
                game.Run();
            }
        }
    }
}
