using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TutorialSystem
{
	/// <summary>
	/// The first-session tutorial: the four comix in turn, each a quest "Tutorial_0N" that is done
	/// when the comix, shown in this run, has closed itself. Completed quests are kept in the
	/// player's own save (CompletedTutorials), so a restart shows the unfinished comix again. When
	/// the last one is done, every tutorial quest id the game checks counts as completed.
	/// </summary>
	public class Engine
	{
		private const int QUEST_COUNT = 28;

		private readonly List<TutorialBase> _tutorials;
		private bool _started;
		private TutorialBase _shown;

		public bool TutorialIsPaused { get; set; }

		public Engine()
		{
			_tutorials = new List<TutorialBase>
			{
				Comix("Tutorial_00", MainGUI.COMIX_0, gui => gui.ShowComix0(), gui => gui.IsComix0Closed()),
				Comix("Tutorial_01", MainGUI.COMIX_1, gui => gui.ShowComix1(), gui => gui.IsComix1Closed()),
				Comix("Tutorial_02", MainGUI.COMIX_2, gui => gui.ShowComix2(), gui => gui.IsComix2Closed()),
				Comix("Tutorial_03", MainGUI.COMIX_3, gui => gui.ShowComix3(), gui => gui.IsComix3Closed())
			};
		}

		private static TutorialBase Comix(string id, string name, System.Action<MainGUI> show, System.Func<MainGUI, bool> isClosed)
		{
			return new TutorialBase(id,
				() => show(GameManager.instance.GUI),
				() => isClosed(GameManager.instance.GUI),
				() =>
				{
					Transform comix = GameManager.instance.GUI.transform.Find(name);
					return comix == null ? null : comix.gameObject;
				});
		}

		private static GameState MyState
		{
			get { return GameManager.instance.alwaysMyGameState; }
		}

		private TutorialBase Current
		{
			get { return _tutorials.FirstOrDefault(tutorial => !IsQuestCompleted(tutorial.Id)); }
		}

		private bool IsRunning
		{
			get { return _started && !TutorialIsPaused && !GameManager.instance.atFriendsFarm && Current != null; }
		}

		public void Start()
		{
			_started = true;
		}

		/// <summary>
		/// Completes the running quest when it is done and shows the next one; callers run this
		/// after anything a quest may wait for.
		/// </summary>
		public void Process()
		{
			while (IsRunning && GameManager.instance.GUI != null)
			{
				TutorialBase current = Current;
				bool shown = _shown == current;
				if (shown && current.IsDone())
				{
					MyState.CompletedTutorials.Add(current.Id);
					TutorialBase.RemoveArrow();
					GameManager.instance.GUI.HideTutorialPopup();
					if (Current == null)
					{
						FinishAllTutorials();
					}
					continue;
				}
				if (!shown)
				{
					_shown = current;
					current.Show();
				}
				return;
			}
		}

		public bool HasWorkingTutorials
		{
			get { return _started && Current != null; }
		}

		public bool IsQuestCompleted(string questId)
		{
			return MyState.CompletedTutorials.Contains(questId);
		}

		/// <summary>The one GUI element the running quest lets the player click, or null.</summary>
		public GameObject ClickableGuiElement
		{
			get { return IsRunning ? Current.ClickableGuiElement : null; }
		}

		/// <summary>While a quest shows its element, nothing else in the world reacts.</summary>
		public bool EverythingIsBlocked
		{
			get { return ClickableGuiElement != null; }
		}

		public bool IsSomethingBlocked()
		{
			return EverythingIsBlocked;
		}

		/// <summary>The running quest's element, and the exit and error windows (ErrorWindow), take touches.</summary>
		public bool CanClick(GameObject clicked)
		{
			GameObject clickable = ClickableGuiElement;
			return clickable == null || (clicked != null && (clicked.transform.IsChildOf(clickable.transform) || clicked.GetComponentInParent<ErrorWindow>() != null));
		}

		public void FinishAllTutorials()
		{
			for (int i = 0; i < QUEST_COUNT; i++)
			{
				string id = "Tutorial_" + i.ToString("00");
				if (!MyState.CompletedTutorials.Contains(id))
				{
					MyState.CompletedTutorials.Add(id);
				}
			}
			MyState.RememberedTutorialsSteps.Clear();
			TutorialBase.RemoveArrow();
			if (GameManager.instance.GUI != null)
			{
				GameManager.instance.GUI.HideTutorialPopup();
			}
		}
	}
}
