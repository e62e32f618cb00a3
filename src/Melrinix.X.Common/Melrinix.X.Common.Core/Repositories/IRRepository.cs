/*
 * Minimal repository contract exposing its entities only as a queryable source.
 */
namespace Melrinix.X.Common.Core.Repositories;

public interface IRRepository<TEntity>
{
    IQueryable<TEntity> GetQueryable();
}
