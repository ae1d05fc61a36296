namespace VALVIDOR.Shared {
	/// <summary>
	/// 触摸控件的状态
	/// </summary>
	public enum kBBUITouchState {
		waiting,
		trackingTouch,
	}

	/// <summary>
	/// 触摸事件，触摸开始、结束或取消时被调用
	/// </summary>
	public interface BBUITouchEventI {
		void call();
	}
}
