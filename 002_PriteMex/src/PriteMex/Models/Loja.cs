/*
 * Two store data shapes: a product offer with quality, price, stock and display quantities and
 * optional maximums, and a single visitor's feedback message.
 */
namespace PriteMex.Models
{
    class OfertaProduto
    {
        public int id_oferta { get; set; }
        public int id_produto { get; set; }
        public string dproduto { get; set; }
        public float qualidade { get; set; }
        public string nome_foto { get; set; }
        public double valor { get; set; }
        /// <summary>
        /// Quantities are floats; max_estoque and max_mostruario are null when no limit is given.
        /// </summary>
        public float qtde_estoque { get; set; }
        public float qtde_mostruario { get; set; }
        public int id_tipo_produto { get; set; }
        public string dtipo_produto { get; set; }
        public int? max_estoque { get; set; }
        public int? max_mostruario { get; set; }
    }

    class FeedbackVisitaEmpresa
    {
        public int num_visitante { get; set; }
        public string feedback_msg { get; set; }
    }
}
