/*
 * Marker interface, plus a generic form exposing a non-null Id of any type.
 */
namespace Melrinix.X.Common.Core.Entities;

public interface IEntity
{
}

public interface IEntity<TEntityId> : IEntity
    where TEntityId : notnull
{
    TEntityId Id { get; }
}
