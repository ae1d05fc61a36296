using System;

namespace VALVIDOR.Shared {
	public static class CCSchedule {
		/// <summary>
		/// 在 frames 帧之后执行一次 action（不是每 frames 帧重复执行）
		/// </summary>
		public static void RepeatFrame(int frames, Action action){
			// frames and action go to UtilsAsyn unchecked, and no handle is returned to cancel the
			// call.
			UtilsAsyn.ExecuteAfterFrames(frames, action);
		}
	}
}
