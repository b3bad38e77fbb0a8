/*
 * One company offer: minimum area, price, segment and activity ids, the allowed margin and
 * product-value ranges, a short description, and the int flags pagamento_recorrente and
 * acesso_antecipado.
 */
namespace PriteMex.Models
{
    class OfertaEmpresa
    {
        public int id_oferta { get; set; }
        public int area_minima { get; set; }
        public double valor { get; set; }
        public int id_segmento { get; set; }
        public int id_ramo_atividade { get; set; }
        public string dramo_atividade { get; set; }
        public int pagamento_recorrente { get; set; }
        public double margem_min { get; set; }
        public double margem_max { get; set; }
        public double vr_min_produtos { get; set; }
        public double vr_max_produtos { get; set; }
        public string descricao_curta { get; set; }
        public int acesso_antecipado { get; set; }
    }
}
