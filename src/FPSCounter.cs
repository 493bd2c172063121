/*
 * A coroutine frame-rate meter: each frame adds timeScale divided by deltaTime to a sum, and after
 * updateInterval seconds the mean goes into current.
 */
using UnityEngine;
using System.Collections;

public class FPSCounter
{
    public float current;

    public float updateInterval = 0.5f;

    private float accum = 0; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private float timeleft; // Left time for current interval
    private float delta;

    public FPSCounter()
    {
        // updateInterval is read here once, so a later change applies from the next interval.
        timeleft = updateInterval;
    }

    public IEnumerator Update()
    {
        while (true)
        {
            delta = Time.deltaTime;
            timeleft -= delta;
            // Example: frames of 0.02s at timeScale 1 add 50 each, and after about 25 of them
            // current becomes 50.
            accum += Time.timeScale / delta;
            ++frames;
            if (timeleft <= 0.0)
            {
                current = accum / frames;
                timeleft = updateInterval;
                accum = 0.0f;
                frames = 0;
            }

            yield return null;
        }
    }
}
