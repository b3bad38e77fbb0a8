/*
 * Per-round summary of contracts; the three perc_ fields are independent doubles, and nothing here
 * checks that they add up to any total.
 */
namespace PriteMex.Models
{
    public class ContratoEmprestimoRodada
    {
        public int rodada { get; set; }
        public int qtde_contratos { get; set; }
        public double vr_credito_solicitado { get; set; }
        public double vr_lucro_esperado { get; set; }
        public double perc_pago { get; set; }
        public double perc_pendente { get; set; }
        public double perc_inadimplente { get; set; }
    }
}
