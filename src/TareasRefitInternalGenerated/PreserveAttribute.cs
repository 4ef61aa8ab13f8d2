using System;

namespace Dalrazo.TareasRefitInternalGenerated
{
    /// <summary>
    /// Marca las clases del cliente Refit generado para que el recortado no las elimine.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class PreserveAttribute : Attribute
    {
    }
}
