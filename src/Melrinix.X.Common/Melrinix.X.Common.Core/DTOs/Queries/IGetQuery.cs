/*
 * Contract for an object that reshapes an IQueryable in separate filter, sort and skip steps.
 */
namespace Melrinix.X.Common.Core.DTOs.Queries;

public interface IGetQuery<TEntity>
{
    IQueryable<TEntity> GetFiltered(IQueryable<TEntity> queryable);

    IQueryable<TEntity> GetSorted(IQueryable<TEntity> queryable);

    IQueryable<TEntity> GetSkipped(IQueryable<TEntity> queryable);
}
