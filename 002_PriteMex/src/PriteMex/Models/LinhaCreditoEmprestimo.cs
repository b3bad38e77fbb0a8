/*
 * Credit line record with installment and credit-value ranges and a nested
 * LinhaCreditoEmprestimoCriterios, which may be null.
 */
namespace PriteMex.Models
{
    public class LinhaCreditoEmprestimo
    {
        public int id_produto_financeiro { get; set; }
        public string dproduto { get; set; }
        /// <summary>
        /// Each min/max pair is stored as given; nothing here checks that min does not exceed max.
        /// </summary>
        public int min_qtde_parcelas { get; set; }
        public int max_qtde_parcelas { get; set; }
        public double perc_taxa_parcela { get; set; }
        public double min_vr_credito { get; set; }
        public double max_vr_credito { get; set; }
        public int garantia_recebiveis { get; set; }
        public string dbanco { get; set; }
        public LinhaCreditoEmprestimoCriterios criterios { get; set; }
    }
}
