/*
 * Internal data holder; dt_validade is kept as a string, not a DateTime.
 */
namespace PriteMex.Models
{
    class AssinaturaVIP
    {
        public double preco { get; set; }
        public string nome_foto { get; set; }
        public string dt_validade { get; set; }
    }
}
