/*
 * Brokerage record; vr_comissao and perc_comissao are both stored, so neither is derived from
 * vr_venda here.
 */
namespace PriteMex.Models
{
    public class CorretagemImo
    {
        public int id_corretagem { get; set; }
        public double vr_venda { get; set; }
        public double vr_comissao { get; set; }
        public double perc_comissao { get; set; }
        public string dresidencia { get; set; }
        public string nome_foto { get; set; }
    }
}
