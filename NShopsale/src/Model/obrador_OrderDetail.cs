/*
 * A model deriving from EntityBase that declares no properties.
 */
using NDolls.Data.Entity;

namespace qualevex.Model
{
    public class obrador_OrderDetail : EntityBase
    {
    }
}
