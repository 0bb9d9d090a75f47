/*
 * One row of the Setting table: a key and its value.
 */
namespace qualevex.Model
{
    public class Setting
    {
        public string SKey { get; set; }
        public string SValue { get; set; }
    }
}
