/*
 * Shared EF Core context base with no sets of its own; derived contexts declare them.
 */
using Microsoft.EntityFrameworkCore;

namespace Melrinix.X.Common.Infrastructure.EFCoreAdapter;

public class XDbContext(DbContextOptions options) : DbContext(options)
{
}
