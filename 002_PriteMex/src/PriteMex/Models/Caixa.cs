/*
 * Data holder with a number, two strings, a bool is_operating and an int capacidade.
 */
namespace PriteMex.Models
{
    public class Caixa
    {
        public int num_caixa { get; set; }
        public string doperador { get; set; }
        public string dstatus { get; set; }
        public bool is_operating { get; set; }
        public int capacidade { get; set; }
    }
}
