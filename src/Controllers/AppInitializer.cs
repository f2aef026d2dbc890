/*
 * Keeps the screen awake and caps rendering at 45 frames per second.
 */
using UnityEngine;

namespace Fillwords.Controllers
{
    public class AppInitializer : MonoBehaviour
    {
        private void Awake()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.targetFrameRate = 45;
        }
    }
}
