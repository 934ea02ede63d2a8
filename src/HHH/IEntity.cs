/*
 * An entity is a thing that carries a read-only unsigned numeric identifier.
 */
namespace HHH
{
    public interface IEntity : IThing
    {
        public uint ID { get; }
    }
}
