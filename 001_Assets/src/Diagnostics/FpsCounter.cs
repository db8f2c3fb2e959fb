/*
 * Shows an average frame rate. Each frame adds 1 / Time.deltaTime to a running sum, and every
 * printEvery frames the integer mean is written as "N fps" and the sum resets. Example: 30 frames
 * of 0.02 s sum to 1500, which shows "50 fps".
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace qualenia.diag {
    public class FpsCounter : MonoBehaviour {

        public Text text;

        [NonSerialized]
        float fpsHistory;

        [NonSerialized]
        int counter;

        public int printEvery = 30;
	
        void Update () {
            var fps = 1 / Time.deltaTime;
            fpsHistory += fps;
            counter++;
            if (counter >= printEvery) {
                var avg = (int)(fpsHistory / counter) ;
                text.text = string.Format("{0} fps",avg);
                fpsHistory = 0;
                counter = 0;
            }
        }
    }
}
