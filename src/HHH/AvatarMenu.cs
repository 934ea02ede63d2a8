/*
 * Runs a Godot menu that, while visible, cycles through tab labels with the scroll actions. Each
 * frame it rotates the labels so the selected one comes first and highlights it. It then shows the
 * page node named after that label and closes the other pages. Open slows engine time to
 * Constants.SlowTimeScale, and Close sets it back to 1 and closes every page.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HHH
{
	public partial class AvatarMenu : Control, IMenu
	{

		public AvatarMenu()
		{

		}

		private UI ui;

		private List<Label> selections = new List<Label>();
		/// <summary>
		/// Position in selections. It wraps at both ends.
		/// </summary>
		private int index = 0;

		private List<Control> pages = new List<Control>();

		public override void _Ready()
		{
			ui = Program.Inject<UI>();

			selections = GetNode<HFlowContainer>("PageSelect")
					.GetChildren()
					.OfType<Label>()
					.ToList();
			pages.Add(GetNode<Control>("InventoryPage"));
		}

		public override void _Process(double delta)
		{
			if (Visible)
			{
				ProcessPageSelection();
			}
		}

		private void ProcessPageSelection()
		{
			if (Input.IsActionJustReleased("scrollDown"))
			{
				index--;
			}
			if (Input.IsActionJustReleased("scrollUp"))
			{
				index++;
			}

			// keep index in bounds
			if (index < 0)
			{
				// Wraps backwards. For example, with 3 labels, scrolling down from 0 gives -1,
				// which becomes 2.
				index = selections.Count - 1;
			}
			else if (index >= selections.Count)
			{
				index = 0;
			}

			// rearrange selections display according to index
			for (int i = 0; i < selections.Count; i++)
			{
				// mod wraps 'i' so that the first element of selections is always the one at index
				GetNode<HFlowContainer>("PageSelect").MoveChild(
					selections[(index + i) % selections.Count], i);
			}

			// change selections colors according to which one is selected
			foreach (Label selection in selections)
			{
				// Compares references, so only the label at index is shown white and the rest are
				// dimmed to half grey.
				if (selection == selections[index])
				{
					selection.Modulate = Colors.White;
				}
				else
				{
					selection.Modulate = new Color(0.5f, 0.5f, 0.5f, 1);
				}
			}

			// The label's node name picks the page. A label named "Inventory" maps to the node
			// "InventoryPage".
			TogglePage(selections[index].Name);
		}

		private void TogglePage(String pageName)
		{
			Control foundPage = GetNodeOrNull<Control>(pageName + "Page");

			if (foundPage != null
					&& foundPage is IAvatarMenuPage page)
			{
				// ProcessPageSelection calls this every frame, so OpenPage is only called while
				// the page is hidden and does not repeat each frame.
				if (!foundPage.Visible)
				{
					page.OpenPage();
				}

				// Only pages listed in pages are closed here. _Ready adds just InventoryPage.
				foreach (Control other in pages)
				{
					if (other.Name != pageName + "Page")
					{
						if (other.Visible)
						{
							if (other is IAvatarMenuPage otherPage)
							{
								otherPage.ClosePage();
							}
							else
							{
								other.Visible = false;
							}
						}
					}
				}
			}
			else
			{
				// A label with no matching IAvatarMenuPage node hides every listed page.
				CloseAllPages();
			}
		}

		private void CloseAllPages()
		{
			foreach (Control page in pages)
			{
				if (page.Visible)
				{
					if (page is IAvatarMenuPage thisPage)
					{
						thisPage.ClosePage();
					}
					else
					{
						page.Visible = false;
					}
				}
			}
		}

		public void Open(UIPayload data)
		{
			if (ui?.GetMenu() is InteractionMenu)
			{
				GD.Print("interaction menu is open so...");
			}

			Visible = true;
			Engine.TimeScale = Constants.SlowTimeScale;
		}

		public void Close()
		{
			Visible = false;
			Engine.TimeScale = 1;
			CloseAllPages();
		}
	}
}
