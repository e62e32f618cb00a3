/*
 * Projected-read helpers that start directly from an XDbContext's Set<TEntity>() instead of a
 * repository. The query-object GetAsync filters, sorts and applies GetSkipped before projecting.
 * The other overloads take a predicate or an id and either collect every match into an array or
 * return the first match, or null when none exists. ProjectTo with the mapper's configuration puts
 * the mapping into the translated query.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Infrastructure.EFCoreAdapter;
using Melrinix.X.Common.Infrastructure.EFCoreAdapter.Dtos.Queries;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace Melrinix.X.Common.AutoMapperAdapter;

public static class XDbContextExtensions
{
    public static Task<TResult[]> GetAsync
        <TEntity, TResult>(this XDbContext dbContext, IGetQuery<TEntity> query, IMapper mapper, CancellationToken cancellationToken = default)
        where TEntity : class, IEntity
    {
        IQueryable<TEntity> queryable = dbContext.Set<TEntity>().AsQueryable();
        // A GetQuery is given this same context for its filter; any other IGetQuery implementation
        // gets only the queryable.
        if (query is GetQuery<TEntity> getQuery)
        {
            queryable = getQuery.GetFiltered(queryable, dbContext);
        }
        else
        {
            queryable = query.GetFiltered(queryable);
        }
        queryable = query.GetSorted(queryable);
        queryable = query.GetSkipped(queryable);
        return queryable.ProjectTo<TResult>(mapper.ConfigurationProvider).ToArrayAsync(cancellationToken);
    }

    /// <summary>
    /// Unlike the query-object overload, no sorting or skipping is applied here. The array holds
    /// every match, in whatever order the database returns.
    /// </summary>
    public static Task<TResult[]> GetAsync
        <TEntity, TResult>(this XDbContext dbContext, Expression<Func<TEntity, bool>> predicate, IMapper mapper, CancellationToken cancellationToken = default)
        where TEntity : class, IEntity
    {
        return dbContext.Set<TEntity>()
                        .Where(predicate)
                        .ProjectTo<TResult>(mapper.ConfigurationProvider)
                        .ToArrayAsync(cancellationToken);
    }

    /// <summary>
    /// Yields the first projected match or null. No ordering is applied, so with several matches
    /// the chosen row is not fixed.
    /// </summary>
    public static Task<TResult?> FindAsync
        <TEntity, TResult>(this XDbContext dbContext, Expression<Func<TEntity, bool>> predicate, IMapper mapper, CancellationToken cancellationToken = default)
        where TEntity : class, IEntity
    {
        return dbContext.Set<TEntity>()
                        .Where(predicate)
                        .ProjectTo<TResult>(mapper.ConfigurationProvider)
                        .FirstOrDefaultAsync(cancellationToken);
    }

    public static Task<TResult?> FindAsync
        <TEntity, TEntityId, TResult>(this XDbContext dbContext, TEntityId id, IMapper mapper, CancellationToken cancellationToken = default)
        where TEntityId : notnull
        where TEntity : class, IEntity<TEntityId>
    {
        // Matches on Id and yields the first projected row, or null when no entity has that id.
        return dbContext.Set<TEntity>()
                        .Where(x => x.Id.Equals(id))
                        .ProjectTo<TResult>(mapper.ConfigurationProvider)
                        .FirstOrDefaultAsync(cancellationToken);
    }
}
