/*
 * Residence record with fixed attributes (type, area, region, rooms) and a set of nullable pricing
 * and brokerage fields.
 */
namespace PriteMex.Models
{
    public class ResidenciaImobiliaria
    {
        public int id_residencia { get; set; }
        public int id_tipo_residencia { get; set; }
        public string dtipo_residencia { get; set; }
        public int area_util_construida { get; set; }
        public int id_regiao { get; set; }
        public string dregiao { get; set; }
        public int qtde_quartos { get; set; }
        public int qtde_banheiros { get; set; }
        /// <summary>
        /// These nullable fields stay null when no value is present; reading .Value on one that is
        /// null throws InvalidOperationException.
        /// </summary>
        public double? pontuacao { get; set; }
        public double? preco_m2 { get; set; }
        public double? preco_sugerido { get; set; }
        public int? id_corretagem { get; set; }
        public double? perc_comissao_imo { get; set; }
        public double? vr_venda { get; set; }
        public int? qtde_agendamentos { get; set; }
    }
}
