/*
 * A food item is an item that also carries a float nutrition value.
 */
namespace HHH
{
    public interface IFood : IItem
    {
        public float Nutrition { get; set; }
    }
}
