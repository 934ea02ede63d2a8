/*
 * Keeps a pool of seven Food templates, three generated at random and four loaded from fruit
 * resource files, and hands callers a duplicate of one picked at random. Generated fruits get a
 * random two-part name, one of five textures, one of six colours, encumbrance 1 and nutrition 5.
 * The pool is filled once in the constructor, so GetRandomFruit can always draw from it.
 */
using Godot;
using System;

namespace HHH
{
    public class FruitService
    {
        private Godot.Collections.Array<Food> fruits = new Godot.Collections.Array<Food>();
        public FruitService()
        {
            for (int i = 0; i < 3; i++)
            {
                fruits.Add(GenerateFruit());
            }
            fruits.Add(GD.Load<Food>("res://content/items/fruits/fruit3.tres"));
            fruits.Add(GD.Load<Food>("res://content/items/fruits/fruit2.tres"));
            fruits.Add(GD.Load<Food>("res://content/items/fruits/fruit1.tres"));
            fruits.Add(GD.Load<Food>("res://content/items/fruits/fruit4.tres"));
        }
        public Food GetRandomFruit()
        {
            // Handing out a duplicate lets the caller change the fruit without altering the pooled
            // template; if the copy is not a Food, a freshly generated fruit is returned instead.
            if (fruits.PickRandom().Duplicate() is Food food)
            {
                // If the cast is successful, 'food' is now of type 'Food'
                return food;
            }
            else
            {
                GD.PrintErr("Failed to duplicate random fruit.");
                return GenerateFruit();
            }
        }
        private Food GenerateFruit()
        {
            return new Food()
            {
                DisplayName = GetRandomFruitName(),
                Encumbrance = 1,
                Texture = GetRandomFruitTexture(),
                Color = GetRandomFruitColor(),
                Nutrition = 5
            };
        }
        private Texture2D GetRandomFruitTexture()
        {
            string root = "res://assets/items/fruits/";
            string[] fruitTextures = new string[]
            {
                "fruit1.png", "fruit2.png", "fruit3.png", "fruit4.png", "fruit5.png",
            };
            // GD.Randi gives an unsigned integer, and the modulo turns it into an index from 0 to
            // 4; for example, 17 % 5 = 2 selects fruit3.png.
            return GD.Load<Texture2D>(root + fruitTextures[GD.Randi() % fruitTextures.Length]);
        }
        private Color GetRandomFruitColor()
        {
            Color[] fruitColors = new Color[]
            {
                Colors.Red, Colors.Green, Colors.Yellow, Colors.Orange, Colors.Purple, Colors.DodgerBlue,
            };
            return fruitColors[GD.Randi() % fruitColors.Length];
        }
        private string GetRandomFruitName()
        {
            string[] pre = new string[]
            {
                "Luro", "Zan", "Myro", "Gla", "Fru", "Wyn", "Cero", "Plu", "Rivo", "Dra", "Kilo", "Twi", "Pria", "Nira", "Ryn",
            };
            string[] post = new string[]
            {
                "berry", "nut", "fruit", "pith", "core", "apple", "seed", "peach", "plum", "gourd", "pear", "melon", "vine", "cherry", "root",
            };

            // With 15 prefixes and 15 suffixes there are 225 possible names; for example, "Zan"
            // plus "berry" gives "Zanberry".
            string first = pre[GD.Randi() % pre.Length];
            string second = post[GD.Randi() % post.Length];
            return first + second;
        }
    }
}
