// Stand-in for UnityEngine's Camera, Screen and Cursor (not Unity's code): orthographic mapping between screen and world.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();

        public Camera()
        {
            cameras.Add(this);
        }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;

        // The enabled camera tagged MainCamera, else the first enabled one.
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c.destroyed);
                Camera first = null;
                foreach (Camera c in cameras)
                    if (c.isActiveAndEnabled && !c.gameObject.IsPrefab)
                    {
                        if (c.tag == "MainCamera")
                            return c;
                        first ??= c;
                    }
                return first;
            }
        }

        /// <summary>
        /// Both conversions treat the camera as orthographic and unrotated whatever orthographic
        /// holds, unlike Unity, which uses the camera's actual projection and rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float k = orthographicSize / (Screen.height / 2f);
            return new Vector3(c.x + (position.x - Screen.width / 2f) * k, c.y + (position.y - Screen.height / 2f) * k, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float k = orthographicSize / (Screen.height / 2f);
            return new Vector3((position.x - c.x) / k + Screen.width / 2f, (position.y - c.y) / k + Screen.height / 2f, position.z - c.z);
        }
    }

    public static class Screen
    {
        static readonly Resolution[] sizes =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1366, height = 768, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        // As Unity's player does, the size and mode are kept across runs under Unity's own PlayerPrefs keys.
        public static int width { get; private set; } = PlayerPrefs.GetInt("Screenmanager Resolution Width", 1920);
        public static int height { get; private set; } = PlayerPrefs.GetInt("Screenmanager Resolution Height", 1080);
        static bool full = PlayerPrefs.GetInt("Screenmanager Fullscreen mode", 1) != 3;
        public static bool fullScreen { get => full; set { full = value; PlayerPrefs.SetInt("Screenmanager Fullscreen mode", value ? 1 : 3); } }
        /// <summary>
        /// A fixed list of four modes in this stub, unlike Unity, which lists the modes the display
        /// supports.
        /// </summary>
        public static Resolution[] resolutions => (Resolution[])sizes.Clone();
        // In fullscreen the display runs at the game's size; in a window it is the desktop's.
        public static Resolution currentResolution => full ? new Resolution { width = width, height = height, refreshRate = 60 } : sizes[sizes.Length - 1];

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            PlayerPrefs.SetInt("Screenmanager Resolution Width", width);
            PlayerPrefs.SetInt("Screenmanager Resolution Height", height);
            fullScreen = fullscreen;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
