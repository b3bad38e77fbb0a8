/*
 * A job role: its id, its name and the FuncaoCargo entries that belong to it.
 */
using System.Collections.Generic;

namespace PriteMex.Models
{
    class Cargo
    {
        public int id_cargo { get; set; }
        public string dcargo { get; set; }
        public List<FuncaoCargo> funcoes { get; set; }
    }
}
