/*
 * Exposes a read-only payload; covariant T lets a derived-type implementation stand in for a
 * base-type one.
 */
namespace HHH
{
    public interface IInteractable<out T>
    {
        public T Data { get; }
    }
}
