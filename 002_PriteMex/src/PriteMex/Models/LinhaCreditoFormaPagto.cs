/*
 * Same id, product, installment range, rate and bank fields as LinhaCreditoEmprestimo, without the
 * credit limits or criteria.
 */
namespace PriteMex.Models
{
    public class LinhaCreditoFormaPagto
    {
        public int id_produto_financeiro { get; set; }
        public string dproduto { get; set; }
        public int min_qtde_parcelas { get; set; }
        public int max_qtde_parcelas { get; set; }
        public double perc_taxa_parcela { get; set; }
        public string dbanco { get; set; }
    }
}
