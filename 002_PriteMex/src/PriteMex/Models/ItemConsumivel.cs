/*
 * Item record with preco and preco_original doubles, an int is_real_money flag and an inapp_sku
 * string; it holds values only, with no pricing logic.
 */
namespace PriteMex.Models
{
    public class ItemConsumivel
    {
        public int id_item { get; set; }
        public string ditem { get; set; }
        public string nome_foto { get; set; }
        public double preco { get; set; }
        public double preco_original { get; set; }
        public int is_real_money { get; set; }
        public string inapp_sku { get; set; }
        public string tipo_item { get; set; }
    }
}
