/*
 * Property bag for one company structure: its code and description, level, area and capacity,
 * current use and cost, and the next-upgrade values for area, capacity and cost.
 */
namespace PriteMex.Models
{
    public class Estrutura
    {
        public string cod_estrutura { get; set; }
        public string destrutura { get; set; }
        public int capacidade { get; set; }
        public string dcapacidade { get; set; }
        public int nivel { get; set; }
        public int area { get; set; }
        public int proxima_area { get; set; }
        public double custo { get; set; }
        public int proxima_capacidade { get; set; }
        public int upgrade_capacidade { get; set; }
        public double upgrade_custo { get; set; }
        public int uso_atual { get; set; }
        public int niveis_reestruturacao { get; set; }
    }
}
