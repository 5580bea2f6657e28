/*
 * Every frequency seconds, counts the frames drawn during the wait and divides by the real time
 * that passed. It stores the rounded rate in FramesPerSec and writes it to the UILabel on the same
 * object.
 */
using System;
using UnityEngine;

public class FPSCounter : CBaseComponent {

    public float frequency = 0.5f;
    
	private void Start() {

        
        StartCoroutine(FPS());
    }

    public Int32 FramesPerSec { get; protected set; }

    private System.Collections.IEnumerator FPS() {
        UILabel textObject = null;
        #pragma warning disable 219
        textObject = _gameobject.GetComponent<UILabel>();
        #pragma warning restore 219
        // Infinite loop executed every "frequency" seconds.
        while (true) {
            // Capture frame-per-second
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(frequency);
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;

            // Display it
            FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
            textObject.text = this.FramesPerSec.ToString() + " fps";
        }
    }
}
