// Stand-in for BBGamelib's utList<T>/utNode<T> (utlist-style doubly linked list): head/next/prev/obj, DL_APPEND, DL_DELETE, DL_CONTAINS.
using System.Collections.Generic;

namespace BBGamelib
{
	public class utNode<T>
	{
		public T obj;
		public utNode<T> next;
		public utNode<T> prev;
	}

	public class utList<T>
	{
		public utNode<T> head;

		public void DL_APPEND(T obj)
		{
			utNode<T> node = new utNode<T>();
			node.obj = obj;
			if (head == null)
			{
				head = node;
				node.prev = node;	// as utlist: head.prev is the tail
			}
			else
			{
				utNode<T> tail = head.prev;
				node.prev = tail;
				tail.next = node;
				head.prev = node;
			}
		}

		// Removes the first node holding obj (Equals); does nothing when there is none.
		public void DL_DELETE(T obj)
		{
			utNode<T> node = find(obj);
			if (node != null)
				DL_DELETE(node);
		}

		// As utlist, the deleted node keeps its own next pointer, so a loop over the list may delete the node it stands on.
		public void DL_DELETE(utNode<T> node)
		{
			if (node == null || head == null || !containsNode(node))
				return;
			if (node.prev == node)
			{
				head = null;
			}
			else if (node == head)
			{
				node.next.prev = node.prev;
				head = node.next;
			}
			else
			{
				node.prev.next = node.next;
				if (node.next != null)
					node.next.prev = node.prev;
				else
					head.prev = node.prev;
			}
		}

		public bool DL_CONTAINS(T obj)
		{
			return find(obj) != null;
		}

		utNode<T> find(T obj)
		{
			EqualityComparer<T> cmp = EqualityComparer<T>.Default;
			for (utNode<T> it = head; it != null; it = it.next)
				if (cmp.Equals(it.obj, obj))
					return it;
			return null;
		}

		bool containsNode(utNode<T> node)
		{
			for (utNode<T> it = head; it != null; it = it.next)
				if (it == node)
					return true;
			return false;
		}
	}
}
