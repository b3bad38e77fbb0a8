/*
 * Record of dlicenca, an int max_qtde_empresas and a double vr_licenca.
 */
namespace PriteMex.Models
{
    public class LicencaExpansao
    {
        public string dlicenca { get; set; }
        public int max_qtde_empresas { get; set; }
        public double vr_licenca { get; set; }
    }
}
