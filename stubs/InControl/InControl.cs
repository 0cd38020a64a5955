// Stand-in for the InControl plug-in (InputManager.ActiveDevice, InputDevice, InputControl, InputControlType): one
// device that reads the engine's Input (set by the host or a test), laid out like a generic DirectInput pad:
//   Action1..Action4 (A, B, X, Y)  = KeyCode.JoystickButton0..3     ("joystick button 0".."3")
//   LeftBumper / RightBumper       = KeyCode.JoystickButton4 / 5
//   LeftTrigger / RightTrigger     = KeyCode.JoystickButton6 / 7
//   Command (Start / Menu)         = KeyCode.JoystickButton9
//   DPadUp / Down / Left / Right   = KeyCode.JoystickButton10 / 11 / 12 / 13
//   GetControl(ButtonN)            = KeyCode.JoystickButtonN (N = 0..19)
//   LeftStickX / LeftStickY        = axes "Horizontal" / "Vertical" (Analog0 / Analog1 the same axes);
//   LeftStickUp/Down/Left/Right    = the positive / negative halves of those axes.
// A button's IsPressed / WasPressed / WasReleased are Input.GetKey / GetKeyDown / GetKeyUp and its Value is 1 or 0.
// An axis control's Value is the axis past its LowerDeadZone (rescaled to 0..1, as InControl does); it is pressed
// while |Value| > StateThreshold, and WasPressed / WasReleased compare with the previous frame's state.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public enum InputControlType
    {
        Action1, Action2, Action3, Action4, LeftBumper, RightBumper, LeftTrigger, RightTrigger, Command,
        DPadUp, DPadDown, DPadLeft, DPadRight, LeftStickX, LeftStickY, Analog0, Analog1,
        Button0, Button1, Button2, Button3, Button4, Button5, Button6, Button7, Button8, Button9,
        Button10, Button11, Button12, Button13, Button14, Button15, Button16, Button17, Button18, Button19
    }

    public class InputControl
    {
        readonly KeyCode key;
        readonly Func<float> axis;               // null for a button
        int lastFrame = -1, prevFrame = -1;      // frames of the last two end-of-frame samples
        bool lastState, prevState;

        public float StateThreshold { get; set; }
        public float LowerDeadZone { get; set; }

        internal InputControl(KeyCode key) { this.key = key; }
        internal InputControl(Func<float> axis) { this.axis = axis; }

        public float Value
        {
            get
            {
                if (axis == null) return Input.GetKey(key) ? 1f : 0f;
                float v = axis(), a = Math.Abs(v);
                if (a <= LowerDeadZone) return 0f;
                return Math.Sign(v) * Math.Min(1f, (a - LowerDeadZone) / (1f - LowerDeadZone));
            }
        }

        public bool IsPressed => axis == null ? Input.GetKey(key) : Math.Abs(Value) > StateThreshold;
        public bool WasPressed => axis == null ? Input.GetKeyDown(key) : IsPressed && !PreviousState;
        public bool WasReleased => axis == null ? Input.GetKeyUp(key) : !IsPressed && PreviousState;

        // The state at the end of the previous frame (false when that frame was not sampled).
        bool PreviousState =>
            lastFrame == Time.frameCount - 1 ? lastState : prevFrame == Time.frameCount - 1 && prevState;

        internal void Sample()
        {
            if (lastFrame == Time.frameCount) return;
            prevFrame = lastFrame; prevState = lastState;
            lastFrame = Time.frameCount; lastState = IsPressed;
        }
    }

    public class InputDevice
    {
        readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();
        readonly InputControl[] buttons = new InputControl[20];

        public string Name => "Engine Input";

        public InputControl Action1 => GetControl(InputControlType.Action1);
        public InputControl Action2 => GetControl(InputControlType.Action2);
        public InputControl Action3 => GetControl(InputControlType.Action3);
        public InputControl Action4 => GetControl(InputControlType.Action4);
        public InputControl RightBumper => GetControl(InputControlType.RightBumper);
        public InputControl RightTrigger => GetControl(InputControlType.RightTrigger);
        public InputControl DPadUp => GetControl(InputControlType.DPadUp);
        public InputControl DPadDown => GetControl(InputControlType.DPadDown);
        public InputControl DPadLeft => GetControl(InputControlType.DPadLeft);
        public InputControl DPadRight => GetControl(InputControlType.DPadRight);
        public InputControl LeftStickX { get; }
        public InputControl LeftStickY { get; }
        public InputControl LeftStickUp { get; }
        public InputControl LeftStickDown { get; }
        public InputControl LeftStickLeft { get; }
        public InputControl LeftStickRight { get; }

        public bool AnyButtonWasPressed => Array.Exists(buttons, b => b.WasPressed);
        public bool AnyButtonWasReleased => Array.Exists(buttons, b => b.WasReleased);

        internal InputDevice()
        {
            for (int n = 0; n < buttons.Length; n++)
                buttons[n] = new InputControl((KeyCode)((int)KeyCode.JoystickButton0 + n));
            LeftStickX = new InputControl(() => Input.GetAxis("Horizontal"));
            LeftStickY = new InputControl(() => Input.GetAxis("Vertical"));
            LeftStickUp = new InputControl(() => Math.Max(0f, LeftStickY.Value));
            LeftStickDown = new InputControl(() => Math.Max(0f, -LeftStickY.Value));
            LeftStickLeft = new InputControl(() => Math.Max(0f, -LeftStickX.Value));
            LeftStickRight = new InputControl(() => Math.Max(0f, LeftStickX.Value));
            controls[InputControlType.LeftStickX] = controls[InputControlType.Analog0] = LeftStickX;
            controls[InputControlType.LeftStickY] = controls[InputControlType.Analog1] = LeftStickY;
            var map = new (InputControlType type, int button)[]
            {
                (InputControlType.Action1, 0), (InputControlType.Action2, 1), (InputControlType.Action3, 2), (InputControlType.Action4, 3),
                (InputControlType.LeftBumper, 4), (InputControlType.RightBumper, 5), (InputControlType.LeftTrigger, 6),
                (InputControlType.RightTrigger, 7), (InputControlType.Command, 9), (InputControlType.DPadUp, 10),
                (InputControlType.DPadDown, 11), (InputControlType.DPadLeft, 12), (InputControlType.DPadRight, 13)
            };
            foreach (var m in map) controls[m.type] = buttons[m.button];
            for (int n = 0; n < buttons.Length; n++) controls[InputControlType.Button0 + n] = buttons[n];
        }

        public InputControl GetControl(InputControlType type) => controls[type];

        internal void Sample()
        {
            foreach (var c in new[] { LeftStickX, LeftStickY, LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight }) c.Sample();
        }
    }

    public static class InputManager
    {
        static readonly InputDevice device = new InputDevice();

        // The stick states are sampled at the end of every frame; Engine.Reset drops the handler, so it is set again here.
        public static InputDevice ActiveDevice
        {
            get
            {
                UnityHost.Engine.OnFrame -= device.Sample;
                UnityHost.Engine.OnFrame += device.Sample;
                return device;
            }
        }
    }
}
