/*
 * Default query object whose filter and sort steps return the queryable unchanged, so subclasses
 * override only the steps they need. Its skip step is not virtual and always applies Skip, then
 * Take when one is set.
 */
using Melrinix.X.Common.Core.DTOs.Queries;

namespace Melrinix.X.Common.Infrastructure.EFCoreAdapter.Dtos.Queries;

public class GetQuery<TEntity> : IGetQuery<TEntity>
{
    public int Skip { get; set; }

    public int? Take { get; set; }

    public virtual IQueryable<TEntity> GetFiltered(IQueryable<TEntity> queryable)
    {
        return queryable;
    }

    /// <summary>
    /// Receiving the context lets a filter consult other tables; by default the context is ignored.
    /// </summary>
    public virtual IQueryable<TEntity> GetFiltered(IQueryable<TEntity> queryable, XDbContext dbContext)
    {
        return GetFiltered(queryable);
    }

    public virtual IQueryable<TEntity> GetSorted(IQueryable<TEntity> queryable)
    {
        return queryable;
    }

    public IQueryable<TEntity> GetSkipped(IQueryable<TEntity> queryable)
    {
        queryable = queryable.Skip(Skip);
        // A null Take means no limit: Skip 1 on four rows returns the last three.
        return Take is int take ? queryable.Take(take) : queryable;
    }
}
