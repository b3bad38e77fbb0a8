/*
 * One function of a Cargo: its id, its name and a description text.
 */
namespace PriteMex.Models
{
    class FuncaoCargo
    {
        public int id_funcao { get; set; }
        public string dfuncao { get; set; }
        public string descricao { get; set; }
    }
}
