/*
 * Cosmetic item record that also carries the type id, name and description fields found in
 * TipoCosmetico, with no logic.
 */
namespace PriteMex.Models
{
    public class ItemCosmetico
    {
        public int id_cosmetico { get; set; }
        public int id_tipo_cosmetico { get; set; }
        public string dtipo_cosmetico { get; set; }
        public string descricao_tipo_cosmetico { get; set; }
        public string dcosmetico { get; set; }
        public string descricao_cosmetico { get; set; }
        public double preco { get; set; }
        public string valor_efeito { get; set; }
        public string tipo_efeito { get; set; }
        public string dfoto_preview { get; set; }
        public int user_has { get; set; }
        /// <summary>
        /// unique starts at 1 for every new instance, while the other int fields start at 0.
        /// </summary>
        public int unique { get; set; } = 1;
    }
}
