/*
 * Declares two internal records: TipoPagto, which nests one FormaPagto, and FormaPagto itself.
 */
namespace PriteMex.Models
{
    class TipoPagto
    {
        public int id_tipo_produto { get; set; }
        public string dtipo_produto { get; set; }
        public FormaPagto forma_pagto { get; set; }
    }

    /// <summary>
    /// Adds qtde_parcelas_atual and perc_juros_parcela beside the installment range and
    /// perc_taxa_parcela; nothing checks that the current count lies within the range.
    /// </summary>
    class FormaPagto
    {
        public int id_produto_financeiro { get; set; }
        public string dproduto { get; set; }
        public int min_qtde_parcelas { get; set; }
        public int max_qtde_parcelas { get; set; }
        public int qtde_parcelas_atual { get; set; }
        public double perc_juros_parcela { get; set; }
        public double perc_taxa_parcela { get; set; }
        public string dbanco { get; set; }
    }
}
