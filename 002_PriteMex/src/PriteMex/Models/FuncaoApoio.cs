/*
 * Internal holder of two strings, dfuncao and descricao.
 */
namespace PriteMex.Models
{
    class FuncaoApoio
    {
        public string dfuncao { get; set; }
        public string descricao { get; set; }
    }
}
