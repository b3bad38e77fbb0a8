/*
 * One band with an id, a label, valor_min and valor_max bounds and perc_populacao; the bounds are
 * not validated.
 */
namespace PriteMex.Models
{
    public class FaixaEtariaItem
    {
        public int id_faixa_etaria { get; set; }
        public string dfaixa_etaria { get; set; }
        public double valor_min { get; set; }
        public double valor_max { get; set; }
        public double perc_populacao { get; set; }
    }
}
