/*
 * Records a mouse position with the local time it was created, initially not marked used.
 */
using UnityEngine;
using System;

namespace Util {
	public class BufferedMouseEvent {
		public Vector2 position;
		public DateTime timestamp;
		public bool used = false;

		public BufferedMouseEvent(Vector2 position) {
			this.position = position;
			this.timestamp = DateTime.Now;
		}
	}
}
