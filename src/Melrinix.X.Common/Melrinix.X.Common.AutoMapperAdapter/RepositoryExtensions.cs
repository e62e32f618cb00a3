/*
 * Extension methods that run read queries through an IRRepository and return results projected by
 * AutoMapper rather than entities. Each method starts from repository.GetQueryable() and narrows
 * it. It then calls ProjectTo with the mapper's configuration, so the mapping becomes part of the
 * database query. An EF Core async call executes it and yields either an array or the first match.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;
using Melrinix.X.Common.Infrastructure.EFCoreAdapter.Dtos.Queries;
using Melrinix.X.Common.Infrastructure.EFCoreAdapter.Repositories;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace Melrinix.X.Common.AutoMapperAdapter;

public static class RepositoryExtensions
{
    public static Task<TResult[]> GetAsync
        <TEntity, TQuery, TResult>(this IRRepository<TEntity> repository, TQuery query, IMapper mapper, CancellationToken cancellationToken = default)
        where TQuery : class, IGetQuery<TEntity>
        where TEntity : class, IEntity
    {
        IQueryable<TEntity> queryable = repository.GetQueryable();
        // The filter receives the repository's XDbContext only when the query is a GetQuery and
        // the repository is the concrete RRepository. Any other pairing falls back to the
        // context-free GetFiltered.
        if (query is GetQuery<TEntity> getQuery && repository is RRepository<TEntity> rRepository)
        {
            queryable = getQuery.GetFiltered(queryable, rRepository.XDbContext);
        }
        else
        {
            queryable = query.GetFiltered(queryable);
        }
        // Filtering, sorting and GetSkipped run in this order, and each wraps the queryable
        // returned by the step before.
        queryable = query.GetSorted(queryable);
        queryable = query.GetSkipped(queryable);
        return queryable.ProjectTo<TResult>(mapper.ConfigurationProvider).ToArrayAsync(cancellationToken);
    }

    /// <summary>
    /// Returns the first projected row matching the predicate, or null when none matches; no
    /// ordering is applied, so with several matches the chosen row is not fixed.
    /// </summary>
    public static Task<TResult?> FindAsync
        <TEntity, TResult>(this IRRepository<TEntity> repository, Expression<Func<TEntity, bool>> predicate, IMapper mapper, CancellationToken cancellationToken = default)
        where TEntity : class, IEntity
    {
        return repository.GetQueryable()
                         .Where(predicate)
                         .ProjectTo<TResult>(mapper.ConfigurationProvider)
                         .FirstOrDefaultAsync(cancellationToken);
    }

    public static Task<TResult?> FindAsync
        <TEntity, TEntityId, TResult>(this IRRepository<TEntity> repository, TEntityId id, IMapper mapper, CancellationToken cancellationToken = default)
        where TEntityId : notnull
        where TEntity : class, IEntity<TEntityId>
    {
        // Resolves to null when no entity has the given id.
        return repository.GetQueryable()
                         .Where(e => e.Id.Equals(id))
                         .ProjectTo<TResult>(mapper.ConfigurationProvider)
                         .FirstOrDefaultAsync(cancellationToken);
    }
}
