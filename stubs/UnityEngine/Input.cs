// Stand-in for Unity's UnityEngine.Input (the engine is not here): a device with no touches and no key pressed.
using System;

namespace UnityEngine
{
    public static class Input
    {
        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }
    }
}
