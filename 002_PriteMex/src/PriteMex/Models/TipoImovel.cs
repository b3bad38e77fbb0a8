/*
 * Two strings, dtipo_imovel and descricao; AtivoImobiliario nests one of these.
 */
namespace PriteMex.Models
{
    public class TipoImovel
    {
        public string dtipo_imovel { get; set; }
        public string descricao { get; set; }
    }
}
