/*
 * Three summary values, two int counts and one double total, with no logic.
 */
namespace PriteMex.Models
{
    public class AtivosImobiliarios
    {
        public int qtde_imoveis { get; set; }
        public int qtde_lotes { get; set; }
        public double vr_patrimonio { get; set; }
    }
}
