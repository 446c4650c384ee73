using System;
using UnityEngine;

namespace TutorialSystem
{
	/// <summary>
	/// One tutorial quest: what it shows when it starts, when it is done, and which GUI element
	/// alone may be clicked while it runs.
	/// </summary>
	public class TutorialBase
	{
		public readonly string Id;
		private readonly Action _show;
		private readonly Func<bool> _isDone;
		private readonly Func<GameObject> _clickable;

		public TutorialBase(string id, Action show, Func<bool> isDone, Func<GameObject> clickable)
		{
			Id = id;
			_show = show;
			_isDone = isDone;
			_clickable = clickable;
		}

		public void Show()
		{
			_show();
		}

		public bool IsDone()
		{
			return _isDone();
		}

		public GameObject ClickableGuiElement
		{
			get { return _clickable(); }
		}

		public static void RemoveArrow()
		{
			if (GameManager.instance != null && GameManager.instance.GUI != null && GameManager.instance.GUI.TutorialArrow != null)
			{
				GameManager.instance.GUI.TutorialArrow.SetActive(false);
			}
		}
	}
}
