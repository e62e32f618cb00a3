/*
 * Tests reading Item rows through both the repository and the context, mapped to ItemDto with
 * AutoMapper. Every test starts from items 1 to 4 plus a Hidden row with Id 3. VisibleQuery drops
 * items that share an Id with a Hidden row and orders the rest by descending Id, so its reads see
 * 4, 2, 1 before skipping. Predicate reads apply no such filter.
 */
using AutoMapper;
using Melrinix.X.Common.AutoMapperAdapter;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Infrastructure.EFCoreAdapter;
using Melrinix.X.Common.Infrastructure.EFCoreAdapter.Dtos.Queries;
using Melrinix.X.Common.Infrastructure.EFCoreAdapter.Repositories;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Melrinix.X.Common.Tests;

public class Item : IEntity<int>
{
    public int Id { get; set; }
}

public class Hidden : IEntity<int>
{
    public int Id { get; set; }
}

public class ItemDto
{
    public int Id { get; set; }
}

public class TestDbContext(DbContextOptions options) : XDbContext(options)
{
    public DbSet<Item> Items => Set<Item>();

    public DbSet<Hidden> Hiddens => Set<Hidden>();
}

public class VisibleQuery : GetQuery<Item>
{
    public override IQueryable<Item> GetFiltered(IQueryable<Item> queryable, XDbContext dbContext)
    {
        // The Hidden lookup is built from the context passed to this overload, so it reads the
        // same database as the items; with the seed data item 3 drops out.
        return queryable.Where(i => !dbContext.Set<Hidden>().Any(h => h.Id == i.Id));
    }

    public override IQueryable<Item> GetSorted(IQueryable<Item> queryable)
    {
        return queryable.OrderByDescending(i => i.Id);
    }
}

public class ReadTests
{
    private readonly TestDbContext db;
    private readonly RRepository<Item> repository;
    private readonly IMapper mapper = new MapperConfiguration(c => c.CreateMap<Item, ItemDto>()).CreateMapper();

    public ReadTests()
    {
        // xUnit builds a new instance for each test, so every test gets its own connection and
        // fresh database.
        var connection = new SqliteConnection("DataSource=:memory:");
        connection.Open();
        db = new TestDbContext(new DbContextOptionsBuilder().UseSqlite(connection).Options);
        db.Database.EnsureCreated();
        for (var id = 1; id <= 4; id++)
        {
            // Ids are set explicitly so the assertions can name exact rows.
            db.Add(new Item { Id = id });
        }
        db.Add(new Hidden { Id = 3 });
        db.SaveChanges();
        repository = new RRepository<Item>(db);
    }

    private static int[] Ids(ItemDto[] dtos) => dtos.Select(d => d.Id).ToArray();

    [Fact]
    public async Task RepositoryGetHandsOnItsContextThenSkipsAndTakes()
    {
        var dtos = await repository.GetAsync<Item, VisibleQuery, ItemDto>(new VisibleQuery { Skip = 1, Take = 1 }, mapper);
        // From 4, 2, 1, skipping one and taking one leaves 2.
        Assert.Equal([2], Ids(dtos));
    }

    [Fact]
    public async Task ContextGetWithQueryFiltersAndSkipsWithoutTake()
    {
        var dtos = await db.GetAsync<Item, ItemDto>(new VisibleQuery { Skip = 1 }, mapper);
        // With no Take, skipping one of 4, 2, 1 leaves 2, 1.
        Assert.Equal([2, 1], Ids(dtos));
    }

    [Fact]
    public async Task ContextGetWithPredicateReturnsAllMatches()
    {
        var dtos = await db.GetAsync<Item, ItemDto>(i => i.Id > 2, mapper);
        // The ids are ordered before comparing so the check does not depend on row order; item 3
        // counts here because a plain predicate ignores Hidden.
        Assert.Equal([3, 4], Ids(dtos).Order());
    }

    [Fact]
    public async Task FindByPredicateReturnsFirstMatchOrNull()
    {
        Assert.Equal(2, (await repository.FindAsync<Item, ItemDto>(i => i.Id == 2, mapper))?.Id);
        // No item has an Id above 9, so a miss must give null.
        Assert.Null(await db.FindAsync<Item, ItemDto>(i => i.Id > 9, mapper));
    }

    [Fact]
    public async Task FindByIdReturnsEntityOrNullWhenMissing()
    {
        Assert.Equal(4, (await db.FindAsync<Item, int, ItemDto>(4, mapper))?.Id);
        // Id 9 was never seeded, so the lookup must give null.
        Assert.Null(await repository.FindAsync<Item, int, ItemDto>(9, mapper));
    }
}
