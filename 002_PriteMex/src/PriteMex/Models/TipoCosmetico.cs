/*
 * Type record with an id, a name, a description and a nome_foto string, with no logic.
 */
namespace PriteMex.Models
{
    public class TipoCosmetico
    {
        public int id_tipo_cosmetico { get; set; }
        public string dtipo_cosmetico { get; set; }
        public string descricao_tipo_cosmetico { get; set; }
        public string nome_foto { get; set; }
    }
}
