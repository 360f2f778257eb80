// Stand-in for Unity's Input System: the keyboard with the keys the plug-in names, and the mouse,
// whose buttons and position read the engine's one mouse (UnityEngine.Input).
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class InputDevice { }

    public static class InputSystem
    {
        // The host adds the devices; until then Keyboard.current and Mouse.current are null.
        public static T AddDevice<T>() where T : InputDevice, new()
        {
            var device = new T();
            if (device is Keyboard k) Keyboard.current = k;
            if (device is Mouse m) Mouse.current = m;
            return device;
        }
    }

    public class Keyboard : InputDevice
    {
        public static Keyboard current { get; internal set; }
        public KeyControl f9Key { get; } = new KeyControl();
        public KeyControl f10Key { get; } = new KeyControl();
        public KeyControl f11Key { get; } = new KeyControl();
        public KeyControl f12Key { get; } = new KeyControl();
        public KeyControl wKey { get; } = new KeyControl();
        public KeyControl aKey { get; } = new KeyControl();
        public KeyControl sKey { get; } = new KeyControl();
        public KeyControl dKey { get; } = new KeyControl();
        public KeyControl qKey { get; } = new KeyControl();
        public KeyControl eKey { get; } = new KeyControl();
        public KeyControl leftShiftKey { get; } = new KeyControl();
        public KeyControl upArrowKey { get; } = new KeyControl();
        public KeyControl downArrowKey { get; } = new KeyControl();
        public KeyControl leftArrowKey { get; } = new KeyControl();
        public KeyControl rightArrowKey { get; } = new KeyControl();
    }

    public class Mouse : InputDevice
    {
        public static Mouse current { get; internal set; }
        public ButtonControl leftButton { get; } = new ButtonControl(0);
        public ButtonControl rightButton { get; } = new ButtonControl(1);
        public Vector2Control position { get; } = new Vector2Control();
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class InputControl { }

    public class ButtonControl : InputControl
    {
        // A mouse button reads the engine's mouse; a key keeps its own state.
        readonly int m_MouseButton = -1;
        bool m_Held; int m_DownFrame = -1;
        public ButtonControl() { }
        internal ButtonControl(int mouseButton) { m_MouseButton = mouseButton; }

        public bool isPressed => m_MouseButton >= 0 ? Input.GetMouseButton(m_MouseButton) : m_Held;
        // True only in the first frame after the press.
        public bool wasPressedThisFrame => m_MouseButton >= 0 ? Input.GetMouseButtonDown(m_MouseButton) : m_Held && m_DownFrame == Time.frameCount;

        // The host's hand on a key: held down, or let go.
        public void SetHeld(bool down)
        {
            if (m_MouseButton >= 0) { EngineHost.MouseButton(m_MouseButton, down); return; }
            if (down && !m_Held) m_DownFrame = Time.frameCount + 1;
            m_Held = down;
        }
    }

    public class KeyControl : ButtonControl { }

    public class Vector2Control : InputControl
    {
        public Vector2 ReadValue() => Input.mousePosition;
    }
}
