/*
 * Holds three settable properties with no validation; the strings default to null.
 */
using System;


namespace PriteMex.Models
{
    public class CategoriaCosmetico
	{
        public int id_categoria { get; set; }
        public String dcategoria { get; set; }
        public String nome_foto { get; set; }


    }
}
