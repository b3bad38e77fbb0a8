/*
 * Three doubles; qtde_apoiadores is declared double, not int.
 */
namespace PriteMex.Models
{
    class MetaApoio
    {
        public double vr_meta { get; set; }
        public double vr_arrecadado { get; set; }
        public double qtde_apoiadores { get; set; }
    }
}
