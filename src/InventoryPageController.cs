using Godot;
using System;
using System.Linq;

public partial class InventoryPageController : Control, HHH.IAvatarMenuPage
{
    private HHH.Avatar avatar;
    private ProgressBar encumbranceBar;

    private bool tryToDeselectItem = false;
    private HHH.IItem selectedItem = null;
    private PackedScene inventorySlotTemplate;

    private Label interactionInfoLabel;
    private HFlowContainer interactionButtonContainer;

    public override void _Ready()
    {
        avatar = HHH.Program.Inject<HHH.Avatar>();
        encumbranceBar = GetNodeOrNull<ProgressBar>("TotalEncumbrance");
        inventorySlotTemplate = GD.Load<PackedScene>("res://scenes/ui/inventory_slot.tscn");
        interactionInfoLabel = GetNodeOrNull<Label>("InteractionInfoBackground/InteractionInfo");
        interactionButtonContainer = GetNode<HFlowContainer>("InteractionButtonsContainerBackground/InteractionButtonsContainer");
        // While the pointer is over the page, a left click clears the selection;
        // ProcessItemSelection reads this flag every frame.
        this.MouseEntered += () => { tryToDeselectItem = true; };
        this.MouseExited += () => { tryToDeselectItem = false; };
        // At least twenty slots are made here. SetItemsInSlots adds more when the items outnumber
        // them, and fills them on every OpenPage.
        if (avatar != null) CreateInventorySlotScenes(avatar.Inventory.ItemQuantities.Keys.Count);
    }

    public override void _Process(double delta)
    {
        if(this.Visible)
        {
            ProcessEncumbranceBar();
            ProcessItemSelection();
        }
    }

    private void ProcessEncumbranceBar()
    {
        var inventory = avatar?.Inventory;
        if (encumbranceBar != null && inventory != null)
        {
            encumbranceBar.MaxValue = inventory.MaxEncumbrance;
            // The bar's range runs from 0 to MaxEncumbrance, so the ratio is scaled back into
            // those units. For example, a ratio of 0.25 with a limit of 80 fills it to 20.
            encumbranceBar.Value = inventory.EnumbranceAsPercent() * inventory.MaxEncumbrance;
        }
    }

    private void ProcessItemSelection()
    {
        // The selection is cleared before the label is updated, so the prompt shows in the same
        // frame as the click. A click on an interaction button keeps it, so the button still runs.
        if(tryToDeselectItem && Input.IsActionJustPressed("leftClick") && interactionButtonContainer?.GetChildren().OfType<BaseButton>().Any(b => b.IsHovered()) != true)
        {
            selectedItem = null;
            ClearInteractionButtons();
        }
        // An item that has left the inventory loses the selection, so its buttons can't run again.
        if (selectedItem != null && avatar?.Inventory.ItemQuantities.ContainsKey(selectedItem) == false)
        {
            selectedItem = null;
            ClearInteractionButtons();
        }
        if (interactionInfoLabel != null)
        {
            if (selectedItem == null)
            {
                interactionInfoLabel.Text = "Select an item to view interactions.";
                return;
            }
            var hoveringInteraction = false;
            if(interactionButtonContainer != null)
            {
                foreach (var button in interactionButtonContainer.GetChildren())
                {
                    if (button is TextureButton texButton && texButton.IsHovered())
                    {
                        hoveringInteraction = true;
                        // The metadata is attached in SelectItem when the button is built.
                        if(texButton.GetMeta("Interaction").Obj is HHH.Interaction interaction)
                        {
                            interactionInfoLabel.Text = interaction.Name + "\n\n" + interaction.Description;
                        }
                    }
                }
            }
            // With an item selected but no button hovered, the label falls back to the item name.
            if (!hoveringInteraction)
            {
                interactionInfoLabel.Text = selectedItem.DisplayName + "\nHover over an interaction to see more information.";
            }
        }
    }

    private void SetItemsInSlots()
    {
        if(avatar != null && avatar.Inventory != null)
        {
            CreateInventorySlotScenes(avatar.Inventory.ItemQuantities.Keys.Count);
            var children = GetNode("InventorySlotsContainer").GetChildren();

            var itemsAndQuantities = avatar.Inventory.ItemQuantities;
            // Slot i shows the i-th entry in the collection's enumeration order. The slots past
            // the last item are emptied, so an item used up leaves no slot behind.
            foreach (var emptySlot in children.Skip(itemsAndQuantities.Keys.Count).OfType<InventorySlotController>())
            {
                emptySlot.SetItem(null);
                emptySlot.AmountOfItem = 0;
            }
            for(var i = 0; i < itemsAndQuantities.Keys.Count; i++)
            {
                var inventorySlot = children[i] as InventorySlotController;
                var item = itemsAndQuantities.ElementAt(i).Key;
                var quantity = itemsAndQuantities.ElementAt(i).Value;
                if(inventorySlot != null)
                {
                    inventorySlot.SetItem(item);
                    inventorySlot.AmountOfItem = quantity;
                    // The handler is attached only while the item has none, so opening the page
                    // again does not stack placement handlers.
                    if (item.OnPlaceInWorld == null)
                    {
                        item.OnPlaceInWorld += (pos) => 
                        {
                            inventorySlot.DecreaseByOne();
                            SetItemsInSlots();
                            GD.Print("place the thing here " + pos);
                            var newFoodThingScene = GD.Load<PackedScene>("res://scenes/plants/food_thing.tscn");
                            var newFoodThing = newFoodThingScene.Instantiate<Sprite2D>();
                            newFoodThing.GlobalPosition = pos; // spawn the thing where the player clicked!

                            GetNode("/root/Root/World/Things").AddChild(newFoodThing); // add it to the world, where the avatar stands
                        };
                    }
                }
            }
        }
    }

    private void CreateInventorySlotScenes(int numberOfItems, int minSlots = 20) // dynamically generate inventory slots scene stuffs so we can have lots of slots :)
    {
        var inventorySlotsContainer = GetNode("InventorySlotsContainer");
        var currentSlots = inventorySlotsContainer.GetChildren();
        if (currentSlots.Count < Math.Max(numberOfItems, minSlots)) // if we have fewer than the minimum, or than the items
        {
            if (inventorySlotTemplate != null)
            {
                // GetChildren returned a snapshot, so its Count stays fixed while slots are added.
                // For example, 3 existing slots means 17 new ones.
                for (var i = 0; i < Math.Max(numberOfItems, minSlots) - currentSlots.Count; i++)
                {
                    var inventorySlot = inventorySlotTemplate.Instantiate<InventorySlotController>();
                    inventorySlotsContainer.AddChild(inventorySlot);
                    // The slot's Item is read when the button is pressed, so the button
                    // follows whatever SetItemsInSlots put there later.
                    inventorySlot.Pressed += () => { SelectItem(inventorySlot.Item); };
                }
            }
        }
    }

    private void SelectItem(HHH.IItem item)
    {
        selectedItem = item;
        if (item != null)
        {
            if (interactionButtonContainer != null) // if there is a container for the buttons
            {
                ClearInteractionButtons(); // clear them first
                foreach (var interaction in item.Interactions)
                {
                    // Interactions whose Condition is false get no button at all.
                    if (!interaction.Condition) continue; // if the condition is false, don't show it
                    var interactionButtonScene = GD.Load<PackedScene>("res://scenes/interaction_button.tscn"); // load up the interaction button scene
                    var interactionButton = interactionButtonScene.Instantiate<TextureButton>(); // cast the scene as a button
                    if (interactionButton != null)
                    {
                        interactionButton.SelfModulate = interaction.Color; // set the color
                        interactionButton.GetNode<TextureRect>("InteractionIcon").Texture = interaction.Icon; // set the texture
                        interactionButton.Pressed += interaction.Function; // when you click the button, it will do the thing from the interaction class
                        interactionButton.SetMeta("Interaction", interaction); // remember the interaction for the hover info
                        interactionButtonContainer.AddChild(interactionButton); // add to container
                    }
                }
            }
        }
    }

    private void ClearInteractionButtons()
    {
        if(interactionButtonContainer != null)
        {
            foreach(var button in interactionButtonContainer.GetChildren())
            {
                // QueueFree frees the buttons at the end of the frame. Until then they are still
                // children, and the hover loop can still see them.
                button.QueueFree();
            }
        }
    }

    public void OpenPage()
    {
        Visible=true;
        selectedItem = null;
        // Slots are refreshed from the inventory each time the page opens. Stale interaction
        // buttons are then removed.
        SetItemsInSlots();
        ClearInteractionButtons();
    }

    public void ClosePage()
    {
        Visible = false;
    }
}
