/*
 * Links one ItemCosmetico to an owner id; quantity and quantity_used are nullable floats, and
 * equipped is an int.
 */
namespace PriteMex.Models
{
    public class InventarioItem
    {
        public int id_inventario_item { get; set; }
        public int id_usuario { get; set; }
        public float? quantity { get; set; }
        public float? quantity_used { get; set; }
        public int equipped { get; set; }
        public ItemCosmetico item { get; set; }
    }
}
