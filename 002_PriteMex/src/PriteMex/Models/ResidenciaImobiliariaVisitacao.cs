/*
 * Visit record whose dates, dt_visitacao and created_at, are strings rather than DateTime.
 */
namespace PriteMex.Models
{
    public class ResidenciaImobiliariaVisitacao
    {
        public int id_visitacao { get; set; }
        public string feedback_msg { get; set; }
        public string dt_visitacao { get; set; }
        public string created_at { get; set; }
    }
}
