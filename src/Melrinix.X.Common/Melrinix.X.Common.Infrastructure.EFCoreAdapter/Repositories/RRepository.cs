/*
 * Repository whose queryable is the context's whole set for its class entity type, with that
 * context exposed as a property.
 */
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;

namespace Melrinix.X.Common.Infrastructure.EFCoreAdapter.Repositories;

public class RRepository<TEntity>(XDbContext xDbContext) : IRRepository<TEntity>
    where TEntity : class, IEntity
{
    public XDbContext XDbContext { get; } = xDbContext;

    public IQueryable<TEntity> GetQueryable()
    {
        return XDbContext.Set<TEntity>();
    }
}
