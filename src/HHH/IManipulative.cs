/*
 * Contract for an object that can be picked up through one parameterless call.
 */
namespace HHH
{
    public interface IManipulative
    {
        public void Pickup();
    }
}
