/*
 * Adds frame time up to LimitTime each time Update is called, usually once per frame, then marks
 * itself completed, invokes FireDelegate and returns true once. After firing it stays idle until
 * Reset is called. IsEnable pauses the counting without clearing it.
 */
using UnityEngine;

namespace PrimeFramework.Utilities
{
    public class Timer
    {
        private bool _isEnable = true;

        public bool IsCompleted { get; private set; }

        public float CurrentTime { get; private set; }

        public float RemainingTime
        {
            get { return LimitTime - CurrentTime; }
            private set { }
        }

        public float LimitTime { get; set; }

        public Delegate.VoidDelegate FireDelegate { get; set; }

        public bool IsEnable
        {
            get { return _isEnable; }
            set { _isEnable = value; }
        }

        public void Reset()
        {
            CurrentTime = 0f;
            IsCompleted = false;
        }

        /// <summary>
        ///     タイマーが制限時間経過したらtrueが返る
        /// </summary>
        /// <returns>
        ///     タイマーが制限時間経過したらtrueが返り、あと制限時間経過したらデリゲートを呼ぶ。
        /// </returns>
        public bool Update()
        {
            if (IsEnable && !IsCompleted)
            {
                CurrentTime += Time.deltaTime;
                // Example: with a LimitTime of 1 at 60 frames per second, the timer completes at
                // about the 60th update.
                if (CurrentTime >= LimitTime)
                {
                    IsCompleted = true;
                    // CurrentTime goes back to zero on completion, so RemainingTime then reads
                    // LimitTime rather than zero.
                    CurrentTime = 0f;
                    FireDelegate?.Invoke();
                    return true;
                }

                return false;
            }

            return false;
        }
    }
}
