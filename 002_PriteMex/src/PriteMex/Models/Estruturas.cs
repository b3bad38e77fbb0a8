/*
 * Internal wrapper that holds a single list of Estrutura objects.
 */
using System.Collections.Generic;

namespace PriteMex.Models
{
    class Estruturas
    {
        public List<Estrutura> estruturas { get; set; }
    }
}
