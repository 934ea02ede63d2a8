using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HHH
{
  public class Inventory
  {
    private float currentEnumberance;
    public required float MaxEncumbrance {get; set;}
    public Dictionary<IItem, int> ItemQuantities { get; private set; }

    public Inventory()
    {
      currentEnumberance = 0.0f;
      ItemQuantities = new Dictionary<IItem, int>();
    }

    public void PrintInventory()
    {
      GD.Print("---------AVATAR INVENTORY---------");
      if (ItemQuantities.Count == 0)
      {
        GD.Print("Inventory is empty");
      }
      else
      {
        foreach (var pair in ItemQuantities)
        {
          GD.Print(pair.Key.DisplayName + ": " + pair.Value.ToString());
        }
      }
    }

    public void AddItem(IItem item)
    {
      // An item that would push the total past MaxEncumbrance is dropped silently, so a load
      // exactly at the limit is accepted.
      if (item.Encumbrance + currentEnumberance <= MaxEncumbrance)
      {
        // Items are merged by DisplayName, so a second instance with the same name raises the
        // first key's count instead of becoming its own entry.
        var itemInInventory = ItemQuantities.Keys.FirstOrDefault(x => x.DisplayName == item.DisplayName);

        if (itemInInventory != null) // item is already in inventory, so increment quantity
        {
          ItemQuantities[itemInInventory]++;
        }
        else // item is not already in inventory, so add just one
        {
          ItemQuantities.Add(item, 1);
        }
        currentEnumberance += item.Encumbrance;
      }
    }

    public void RemoveItem(IItem item)
    {
      // Items are found by DisplayName, as AddItem merges them, so a merged duplicate passed in
      // takes one from the first key's count.
      item = ItemQuantities.Keys.FirstOrDefault(x => x.DisplayName == item.DisplayName) ?? item;
      GD.Print("remove " + item.DisplayName + " | quantity before: " + ItemQuantities.GetValueOrDefault(item).ToString());

      if (ItemQuantities.Keys.Contains(item)) // item is already in inventory, so decrement quantity
      {
        ItemQuantities[item]--;

        // A count that reaches zero removes the key, so PrintInventory never lists zero
        // quantities.
        if(ItemQuantities[item] <= 0)
        {
          ItemQuantities.Remove(item);
        }

        currentEnumberance -= item.Encumbrance;
        GD.Print("quantity after: " + ItemQuantities.GetValueOrDefault(item).ToString());
      }
    }

    public float EnumbranceAsPercent()
    {
      // Returns a fraction rather than a percentage; e.g. 15 of a 60 limit gives 0.25.
      return currentEnumberance / MaxEncumbrance;
    }
  }
}
