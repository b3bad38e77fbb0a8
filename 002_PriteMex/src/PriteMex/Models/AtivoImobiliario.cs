/*
 * Holds one asset with its region, base and purchase values, a TipoImovel and a list of Estrutura,
 * with no logic.
 */
using System;
using System.Collections.Generic;

namespace PriteMex.Models
{
    public class AtivoImobiliario
    {
        public int id_ativo { get; set; }
        public char tipo { get; set; }
        public int area_util_total { get; set; }
        public int area_util_construida { get; set; }
        public int id_regiao { get; set; }
        public string dregiao { get; set; }
        public double vr_base { get; set; }
        public double vr_compra { get; set; }
        /// <summary>
        /// vr_venda and dt_venda are nullable, so an absent value is held as null rather than 0 or
        /// DateTime.MinValue.
        /// </summary>
        public double? vr_venda { get; set; }
        public DateTime? dt_venda { get; set; }
        public string dimobiliaria { get; set; }
        public string dempresa { get; set; }
        public TipoImovel tipo_imovel { get; set; }
        public List<Estrutura> estruturas { get; set; }
    }
}
