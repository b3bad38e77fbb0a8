namespace PriteMex.Helpers
{
    public static class ContractEnum
    {
        // Servicos especiais (is_especial == 1), pelo id_servico
        public enum Contract
        {
            DIRECTORSHIP = 11
        }
    }
}
