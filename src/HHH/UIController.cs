/*
 * Registers the scene's menu nodes with the shared UI object twice, once keyed by Menu value and
 * once keyed by type, then opens the HUD followed by the main menu. Each frame it maps key
 * releases to menu changes: M toggles the debug menu, and E opens the avatar menu from the HUD or
 * closes it. E also closes the interaction menu, and esc opens the main menu from the HUD or
 * closes any other current menu. The signal handlers close the current menu or quit the game.
 */
using System.Collections.Generic;
using Godot;

namespace HHH;

public partial class UIController : CanvasLayer
{
    // heirarchical menu reference
    private UI ui;
    /**
     * when started, builds the UI menu dictionary
     */
    public override void _Ready()
    {
        ui = Program.Inject<UI>();
            ui?.SetMenus(new Dictionary<Menu, IMenu>
            {
                { Menu.Main, GetNode<MainMenu>("MainMenu") },
                { Menu.Debug, GetNode<DebugMenu>("DebugMenu") },
                { Menu.HUD, GetNode<HUDMenu>("HUD") },
                { Menu.Interaction, GetNode<InteractionMenu>("InteractionMenu") },
                { Menu.Avatar, GetNode<AvatarMenu>("AvatarMenu") },
            });
        if(ui != null)
            ui.Menus = new Dictionary<System.Type,IMenu>
            {
                { typeof(MainMenu), GetNode<MainMenu>("MainMenu") },
                { typeof(DebugMenu), GetNode<DebugMenu>("DebugMenu") },
                { typeof(HUDMenu), GetNode<HUDMenu>("HUD") },
                { typeof(InteractionMenu), GetNode<InteractionMenu>("InteractionMenu") },
                { typeof(AvatarMenu), GetNode<AvatarMenu>("AvatarMenu") },
            };
        ui?.OpenMenu<HUDMenu>();
        ui?.OpenMenu<MainMenu>();
    }

    public override void _Process(double delta)
    {
        ToggleMenuWithKey<DebugMenu>("M");
        ToggleMenuWithKey<AvatarMenu>("E", typeof(HUDMenu));
        // This runs after the E toggle in the same frame. While InteractionMenu is current the
        // toggle does nothing, and once the toggle has opened AvatarMenu this check no longer
        // matches.
        CloseMenuWithKey<InteractionMenu>("E");
        if(Input.IsActionJustReleased("esc"))
        {
            if(ui?.GetMenu() is HUDMenu)
                ui?.OpenMenu<MainMenu>();
            else
                ui?.CloseMenu();
        }
        
    }

    public void CloseMenuFromSignal()
    {
        ui?.CloseMenu();
    }

    /**
     * Toggles the UI, reverts to assigned parent if necessary
     * @param <T>   Menu Enum for opening/closing specific menu
     * @param key   Key to press to toggle menu
     * @param    parent Parent of inputted menu, defaults to null
     */
    public void CloseMenuWithKey<T>(string key) where T:IMenu
    {
        if(Input.IsActionJustReleased(key))
        {
                if (ui?.GetMenu() is T)
                {
                    ui?.CloseMenu();
                }
            
        }
    }
    public void ToggleMenuWithKey<T>(string key, System.Type parent=null) where T:IMenu
    {
        if(Input.IsActionJustReleased(key))
        {
                // With a parent, T opens only from that exact menu type and closes only when it is
                // current, and from any other menu the key does nothing. Without a parent, the key
                // flips T open or closed from anywhere.
                if(parent!=null)
                {
                    if (ui?.GetMenu()?.GetType() == parent)
                    {
                        ui?.OpenMenu<T>();
                    }
                    else
                        if (ui?.GetMenu()?.GetType() == typeof(T))
                        {
                            ui?.CloseMenu();
                        }
                }
                else
                {
                    if (ui?.GetMenu() is not T)
                    {
                        ui?.OpenMenu<T>();
                    }
                    else
                        ui?.CloseMenu();
                }
            
        }
    }

    /**
     * Called when the quit button is pressed, kills the game
     */
    public void CloseGameFromSignal()
    {
        GetTree().Quit();
    }



}
