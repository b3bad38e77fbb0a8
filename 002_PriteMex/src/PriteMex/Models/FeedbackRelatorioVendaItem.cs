/*
 * Same shape as CanalVendaRelatorioVendaItem; quantidade is a float.
 */
namespace PriteMex.Models
{
    public class FeedbackRelatorioVendaItem
    {
        public int id_relatorio_item { get; set; }
        public string tipo { get; set; }
        public string descricao { get; set; }
        public float quantidade { get; set; }
    }
}
