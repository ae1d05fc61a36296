using BBGamelib;

namespace VALVIDOR.Shared {
	/// <summary>
	/// 静态方法的扩展方法写法
	/// </summary>
	public static class ShortcutExt {
		/// <summary>
		/// node.AddTouchBeganToNode(pack) = BBUITouchBase.AddTouchBeganToNode(node, pack)
		/// </summary>
		public static BBUITouch AddTouchBeganToNode(this CCNode node, BBUITouchEvent.Callback pack = null){
			return BBUITouchBase.AddTouchBeganToNode(node, pack);
		}

		/// <summary>
		/// a.EB(b) = FloatUtils.EB(a, b): a &gt;= b, with epsilon
		/// </summary>
		public static bool EB(this double a, double b){
			return FloatUtils.EB(a, b);
		}
	}
}
