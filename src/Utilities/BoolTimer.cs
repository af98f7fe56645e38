/*
 * A value-type timer that reads true until a deadline based on Time.time. Set extends the
 * deadline, Set with overwrite replaces it, and Reset moves it into the past.
 */
using UnityEngine;

namespace LorroRa.Utilities
{
	public struct BoolTimer {
		float resetTime;
		
		public void Set (float time) {
			// Keeps the later deadline: with 5 s left, Set(2) still leaves 5 s.
			resetTime = Mathf.Max(resetTime, Time.time + time);
		}

		public void Set(float time, bool overwrite)
        {
			if (overwrite)
			{
				resetTime = Time.time + time;
            }
			else
            {
				resetTime = Mathf.Max(resetTime, Time.time + time);
			}
        }

		public void Reset () {
			resetTime = Time.time - 1f;
		}

		public bool Value {
			get {
				return Time.time <= resetTime;
			}
		}

		public static implicit operator bool (BoolTimer bt) {
			return bt.Value;
		}

		public float TimeLeft
        {
			get
			{
				return Mathf.Max(0, resetTime - Time.time);
			}
		}
	}
}
