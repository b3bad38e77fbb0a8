/*
 * Data holder with two strings and a bool is_boost flag.
 */
namespace PriteMex.Models
{
    public class Boost
    {
        public string dboost { get; set; }
        public string texto { get; set; }
        public bool is_boost { get; set; }
    }
}
