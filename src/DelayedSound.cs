/*
 * Stops the assigned AudioSource at start and plays it once delayTime seconds of game time have
 * passed. Time is not counted while the application reports itself paused.
 */
using UnityEngine;
using System.Collections;

namespace AlvoRo
{
    public class DelayedSound : MonoBehaviour
    {
        public AudioSource source;
        public float delayTime;

        private bool gamePaused;

        void Start()
        {
            source.Stop();
            StartCoroutine(ProcessWait(delayTime));
        }

        IEnumerator ProcessWait(float waitTime)
        {
            // The coroutine counts down the delayTime field, not its parameter. Because the loop
            // runs while the value is zero or above, even a delay of zero waits at least one step.
            while (delayTime >= 0)
            {
                if (!gamePaused)
                {
                    delayTime -= Time.deltaTime;
                }

                yield return new WaitForFixedUpdate();
            }

            source.Play();
        }

        void OnApplicationPause(bool pauseStatus)
        {
            gamePaused = pauseStatus;
        }
    }
}
