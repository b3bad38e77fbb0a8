/*
 * Internal record with two strings, a nullable float avaliacao_geral and an int count.
 */
namespace PriteMex.Models
{
    class InfoRede
    {
        public string drede { get; set; }
        public string segmento_ramo { get; set; }
        public float? avaliacao_geral { get; set; }
        public int qtde_novas_atividades { get; set; }
    }
}
