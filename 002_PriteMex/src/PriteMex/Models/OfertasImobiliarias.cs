/*
 * Summary of five counts and four doubles; margem_lucro and lucro_esperado are stored values, not
 * computed here from vr_total_custo and vr_total_venda.
 */
namespace PriteMex.Models
{
    public class OfertasImobiliarias
    {
        public int qtde_captacao { get; set; }
        public int qtde_corretagem { get; set; }
        public int qtde_compra { get; set; }
        public int qtde_venda { get; set; }
        public int qtde_disputando { get; set; }
        public double vr_total_custo { get; set; }
        public double vr_total_venda { get; set; }
        public double margem_lucro { get; set; }
        public double lucro_esperado { get; set; }
    }
}
