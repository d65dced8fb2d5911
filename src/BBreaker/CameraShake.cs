/*
 * Shakes by jittering the main camera's orthographic size, not its position. A single coroutine
 * does the work, and a later call retunes it rather than starting another.
 */
using System.Collections;
using UnityEngine;

namespace BBreaker
{
    public class CameraShake : MonoBehaviour
    {
        private static CameraShake s_instance;

        public static CameraShake Instance
        {
            get { return s_instance; }
        }

        public bool debugMode;
        public float shakeAmount;
        public float shakeDuration;
        private float shakePercentage;

        private float startAmount;
        private float startDuration;

        private bool isRunning;

        public bool smooth;

        public float smoothAmount = 5f;

        private float m_defValue;

        private Camera m_camera;

        void Awake()
        {
            // Each new instance replaces the static one; OnDestroy clears it.
            s_instance = this;
        }

        private void OnDestroy()
        {
            s_instance = null;
        }

        // Disabling stops the shake coroutine, so the zoom is put back and a later shake can start.
        private void OnDisable()
        {
            if (isRunning)
            {
                isRunning = false;
                m_camera.orthographicSize = m_defValue;
            }
        }

        void Start()
        {
            m_camera = Camera.main;
            // The starting size is captured once, and every shake returns to it.
            m_defValue = m_camera.orthographicSize;

            if (debugMode)
            {
                ShakeCamera();
            }
        }

        private void ShakeCamera()
        {
            startAmount = shakeAmount;
            startDuration = shakeDuration;

            if (!isRunning)
            {
                StartCoroutine(ShakeImpl());
            }
        }

        public void ShakeCamera(float amount, float duration)
        {
            shakeAmount = amount;
            // Calling during a running shake resets the amount and duration, and the running loop
            // continues with the new values.
            startAmount = shakeAmount;

            shakeDuration = duration;
            startDuration = shakeDuration;

            if (!isRunning)
            {
                StartCoroutine(ShakeImpl());
            }
        }

        IEnumerator ShakeImpl()
        {
            isRunning = true;

            while (shakeDuration > 0.01f)
            {
                float randomOffset = Random.Range(0f, shakeAmount);

                // Amplitude shrinks in proportion to the remaining duration.
                shakePercentage = shakeDuration / startDuration;

                shakeAmount = startAmount * shakePercentage;
                // Lerp toward 0 by deltaTime makes this an exponential decay, not a countdown. At
                // 60 frames per second a value of 1 falls below 0.01 after about 275 frames,
                // roughly 4.6 s.
                shakeDuration = Mathf.Lerp(shakeDuration, 0, Time.deltaTime);

                m_camera.orthographicSize = m_defValue + randomOffset;
                yield return null;
            }

            m_camera.orthographicSize = m_defValue;
            isRunning = false;
        }
    }
}
