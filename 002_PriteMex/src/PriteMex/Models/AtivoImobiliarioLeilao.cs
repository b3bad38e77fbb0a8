/*
 * Holds one auctioned asset: asset fields like those of AtivoImobiliario plus an auction id, bid
 * values, a list of LanceLeilao and a list of Estrutura.
 */
using System;
using System.Collections.Generic;

namespace PriteMex.Models
{
    public class AtivoImobiliarioLeilao
    {
        public int id_leilao { get; set; }
        public int id_ativo { get; set; }
        public char tipo { get; set; }
        public int area_util_total { get; set; }
        public int area_util_construida { get; set; }
        public int id_regiao { get; set; }
        public string dregiao { get; set; }
        public double vr_lance_inicial { get; set; }
        /// <summary>
        /// Both bid values are nullable, so a missing bid stays null instead of reading as 0.
        /// </summary>
        public double? vr_ultimo_lance { get; set; }
        public double? vr_seu_lance { get; set; }
        public string tempo_restante { get; set; }
        /// <summary>
        /// finalizado is an int, not a bool, and tempo_restante is a string, not a TimeSpan.
        /// </summary>
        public int finalizado { get; set; }
        public double vr_max_venda { get; set; }
        public double perc_excedente { get; set; }
        public List<LanceLeilao> lances { get; set; }
        public List<Estrutura> estruturas { get; set; }
        public string dvendedor { get; set; }
        public double? vr_venda { get; set; }
        public DateTime? dt_venda { get; set; }
    }
}
