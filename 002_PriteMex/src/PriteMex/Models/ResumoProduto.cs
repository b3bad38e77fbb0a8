/*
 * Product line of a sales report; vr_total is stored alongside quantidade and vr_unitario, not
 * computed from them here.
 */
namespace PriteMex.Models
{
    public class ResumoProduto
    {
        public int id_relatorio_venda { get; set; }
        public int id_produto { get; set; }
        public string dproduto { get; set; }
        public string nome_foto { get; set; }
        public int quantidade { get; set; }
        public double vr_custo { get; set; }
        public double vr_unitario { get; set; }
        public double vr_total { get; set; }
    }
}
