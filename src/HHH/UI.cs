namespace HHH;

using System;
using System.Collections;
using System.Collections.Generic;

public class UI
{
	public Dictionary<Type, IMenu> Menus { get; set; }
	public UIPayload Payload { get; set; }

	private Dictionary<Menu, IMenu> menus = new Dictionary<Menu, IMenu>();
	private Stack<IMenu> menuStack = new();

	public UI()
	{
		this.Menus = new Dictionary<Type, IMenu>();
	}

	/// <summary>
	/// Returns null when no menu is open.
	/// </summary>
	public IMenu GetMenu()
	{
		if (menuStack.Count > 0)
		{
			return menuStack.Peek();
		}
		return null;
	}

	public void SetMenus(Dictionary<Menu, IMenu> menuSet)
	{
		this.menus = menuSet;
	}

	public void OpenMenu<T>(UIPayload data = null)
	{
		// Types not registered in Menus are ignored, and the stack is unchanged.
		if (Menus.ContainsKey(typeof(T)))
		{
			// Only the top of the stack stays visible, so the current menu is hidden before the
			// new one is pushed.
			if (menuStack.Count > 0)
				menuStack.Peek().Close();
			menuStack.Push(Menus[typeof(T)]);
			if (data != null) Payload = data;
			menuStack.Peek().Open(data);
		}
	}

	public void CloseMenu()
	{
		// can't "go back" if there's no other menu to go back to
		if (menuStack.Count > 0)
		{
			menuStack.Peek().Close();
			menuStack.Pop();
		}

		// not out of menus to go back to? go back to it.
		if (menuStack.Count > 0)
		{
			// Going back reopens the menu beneath. An empty stack leaves no menu shown.
			menuStack.Peek().Open(null);
		}
	}
}

/// <summary>
/// stateful object with information for a UI component, invoked by some release/toggle mechanism
/// </summary>
public abstract class UIPayload
{
	protected UIPayload()
	{
	}
}

public class InteractionUIPayload : UIPayload
{
	public Interaction[] Interactions { get; set; }
	public IThing Interactee { get; set; }
}
