/*
 * Holds one loan contract's terms, installment counts and parties as plain values; totals such as
 * vr_total_contrato are stored, not computed from vr_credito and the rate.
 */
namespace PriteMex.Models
{
    public class ContratoEmprestimo
    {
        public int id_contrato { get; set; }
        public int qtde_parcelas { get; set; }
        public double perc_taxa_parcela { get; set; }
        public double vr_credito { get; set; }
        public double vr_total_taxa { get; set; }
        public double vr_total_contrato { get; set; }
        public double vr_parcela { get; set; }
        /// <summary>
        /// The paid, pending and late counts are separate fields; nothing here keeps them summing
        /// to qtde_parcelas.
        /// </summary>
        public int qtde_parcelas_pagas { get; set; }
        public int qtde_parcelas_pendentes { get; set; }
        public int qtde_parcelas_atraso { get; set; }
        public string dcliente { get; set; }
        public string dbanco { get; set; }
        public int garantia_recebiveis { get; set; }
        public int qtde_rodadas_atraso { get; set; }
        /// <summary>
        /// finalizado_at is a string, not a DateTime.
        /// </summary>
        public string finalizado_at { get; set; }
    }
}
