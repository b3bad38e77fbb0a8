/*
 * Internal aggregate of two strings and three nested records, InfoRede, FuncionariosRede and
 * FinanceiroRede, each of which may be null.
 */
namespace PriteMex.Models
{
    class ModuloRede
    {
        public string cmodulo { get; set; }
        public string dmodulo { get; set; }
        public InfoRede info { get; set; }
        public FuncionariosRede funcionarios { get; set; }
        public FinanceiroRede financeiro { get; set; }
    }
}
