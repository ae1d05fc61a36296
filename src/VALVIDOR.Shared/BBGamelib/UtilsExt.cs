/*
 * Extension helpers that scan a utList by following head and next links, and that walk a CCNode
 * tree recursively to resume, pause or stop the scheduler and actions of a node and all its
 * descendants. Resume handles the children before the node itself, while pause and stop handle the
 * node first and then recurse. Pause and stop return at once on a null transform, which skips that
 * whole subtree.
 */
using System;
using BBGamelib;

namespace VALVIDOR.Shared
{
	public static class UtilsExt {
		/// <summary>
		/// Returns the first element for which func is true; a null list or no match gives
		/// default(T), which cannot be told apart from a stored default value.
		/// </summary>
		public static T Find<T>(this utList<T> list, Func<T, bool> func){
			if (list != null){
				for (utNode<T> it = list.head; it != null; it = it.next){
					if (func(it.obj)){
						return it.obj;
					}
				}
			}
			return default(T);
		}

		public static void Loop<T>(this utList<T> list, Action<T> func){
			if (list != null){
				for (utNode<T> it = list.head; it != null; it = it.next){
					func(it.obj);
				}
			}
		}
		/// <summary>
		/// 继续此node，及node的children上的timer（sceduler，action等）
		/// </summary>
		/// <param name="node"></param>
		public static void ResumeTimersForHierarchy(this CCNode node){
			if (node.children != null) {
				using (var it = node.children.GetEnumerator()) {
					while(it.MoveNext()){
						ResumeTimersForHierarchy(it.Current);
					}
				}
			}
			// This runs after the children loop, so the node itself is resumed last.
			node.resumeSchedulerAndActions();
		}

		/// <summary>
		/// 暂停此node，及node的children上的timer（sceduler，action等）
		/// </summary>
		/// <param name="node"></param>
		public static void PauseTimersForHierarchy(this CCNode node){
			if (node.transform == null)
				return;

			node.pauseSchedulerAndActions();            
			if (node.children != null) {
				using (var it = node.children.GetEnumerator()) {
					while(it.MoveNext()){
						PauseTimersForHierarchy(it.Current);
					}
				}
			}
		}

		/// <summary>
		/// 伴随着hideMeshObj，此方法停止此node，及node的children上的timer（sceduler，action等）
		/// 具体请参考cocos3dx中节点帧事件传播的机制
		/// </summary>
		/// <param name="node"></param>
		public static void StopTimersForHierarchy(this CCNode node) {
			// unity中，inActive的obj还会被遍历到
			// 但cocos3dx中，invisible的节点就停止传递帧事件了
			// 这是为了减少帧事件的传播，减少在Devote里的调用
			// 如果节点已经被destory，就不能进行此操作。
			if (node.transform == null)
				return;
			
			node.stopAllActions();
            node.unscheduleAllSelectors();
			node.unscheduleUpdate();
			if (node.children != null) {
				using (var it = node.children.GetEnumerator()) {
					while(it.MoveNext()){
						StopTimersForHierarchy(it.Current);
					}
				}
			}
		}
	}
}
