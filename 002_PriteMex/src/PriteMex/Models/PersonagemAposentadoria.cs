/*
 * Record with a tipo_premio string, a double valor_premio and an int aceite.
 */
namespace PriteMex.Models
{
    public class PersonagemAposentadoria
    {
        public string tipo_premio { get; set; }
        public double valor_premio { get; set; }
        public int aceite { get; set; }
    }
}
