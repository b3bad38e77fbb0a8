namespace PriteMex.Enums
{
    // Custo em turnos de cada tipo de registro, passado ao PerformOperationFragment
    static class EnumTipoRegistro
    {
        public const int Pagar = 1;
    }
}
