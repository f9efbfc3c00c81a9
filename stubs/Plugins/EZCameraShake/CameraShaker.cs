// Stand-in for the EZ Camera Shake plug-in (written from the game's calls, not from the library):
// a component on the main camera that shakes it around its rest position.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance;

        // One ShakeOnce call in progress.
        class Shake
        {
            public float magnitude, roughness, fadeIn, fadeOut, age, nextPick;
            public Vector3 offset;
        }

        readonly List<Shake> shakes = new List<Shake>();
        Vector3 restPosition;

        void Awake()
        {
            Instance = this;
        }

        // Shakes by random offsets up to magnitude in x and y, picked roughness times a second;
        // the strength rises over fadeInTime and dies over fadeOutTime seconds of game time, then
        // the camera goes back exactly to where it was.
        public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            if (shakes.Count == 0)
                restPosition = transform.position;
            shakes.Add(new Shake { magnitude = magnitude, roughness = roughness, fadeIn = fadeInTime, fadeOut = fadeOutTime });
        }

        void Update()
        {
            if (shakes.Count == 0)
                return;
            Vector3 total = Vector3.zero;
            for (int i = shakes.Count - 1; i >= 0; i--)
            {
                Shake s = shakes[i];
                s.age += Time.deltaTime;
                float strength;
                if (s.age < s.fadeIn)
                    strength = s.age / s.fadeIn;
                else if (s.age < s.fadeIn + s.fadeOut)
                    strength = 1f - (s.age - s.fadeIn) / s.fadeOut;
                else
                {
                    shakes.RemoveAt(i);
                    continue;
                }
                if (s.age >= s.nextPick)
                {
                    s.offset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f);
                    s.nextPick = s.age + (s.roughness > 0 ? 1f / s.roughness : 0f);
                }
                total += s.offset * (s.magnitude * strength);
            }
            transform.position = restPosition + total;
        }

        void OnDisable()
        {
            if (shakes.Count > 0)
            {
                shakes.Clear();
                transform.position = restPosition;
            }
        }
    }
}
