/*
 * Two int counts plus a nullable float qualidade_media that stays null when absent.
 */
namespace PriteMex.Models
{
    class FuncionariosRede
    {
        public int qtde_funcionarios { get; set; }
        public float? qualidade_media { get; set; }
        public int max_funcionarios { get; set; }
    }
}
