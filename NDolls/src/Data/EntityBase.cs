/*
 * An empty base class that entity models derive from.
 */
namespace NDolls.Data.Entity
{
    public class EntityBase
    {
    }
}
