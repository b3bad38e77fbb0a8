/*
 * Internal region record of labels and figures; pib_per_capita, pib_por_rodada and perc_pib are
 * stored separately, so no relation to populacao is enforced here.
 */
namespace PriteMex.Models
{
    class Regiao
    {
        public int id_regiao { get; set; }
        public string dregiao { get; set; }
        public double populacao { get; set; }
        public string dfaixa_renda { get; set; }
        public string dfaixa_etaria { get; set; }
        public string dtipo_regiao { get; set; }
        public string info_tipo_regiao { get; set; }
        public string drelevo { get; set; }
        public string info_relevo { get; set; }
        public double pib_per_capita { get; set; }
        public double pib_por_rodada { get; set; }
        public double perc_pib { get; set; }
    }
}
