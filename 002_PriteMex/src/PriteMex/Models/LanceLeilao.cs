/*
 * One bid: a double value, a date held as a string, plus id_empresa and empresa.
 */
namespace PriteMex.Models
{
    public class LanceLeilao
    {
        public double vr_lance { get; set; }
        public string dt_lance { get; set; }
        public int id_empresa { get; set; }
        public string empresa { get; set; }
    }
}
