/*
 * Holds a network with its list of Empresa and empresa_ativa_idx, an index into that list that
 * nothing here keeps in range.
 */
using System.Collections.Generic;

namespace PriteMex.Models
{
    public class RedeEmpresa
    {
        public int id_rede { get; set; }
        public string drede { get; set; }
        public int id_ramo_atividade { get; set; }
        public string dramo_atividade { get; set; }
        public List<Empresa> empresas { get; set; }
        public int empresa_ativa_idx { get; set; }
        public double dinheiro { get; set; }
    }
}
