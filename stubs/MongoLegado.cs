// Stand-in for the legacy API of mongocsharpdriver (not served): GetServer() and RemoveAll(), handed on to MongoDB.Driver.
namespace MongoDB.Driver
{
    public static class MongoLegado
    {
        /// <summary>
        /// Returns the client itself, not a legacy MongoServer.
        /// </summary>
        public static MongoClient GetServer(this MongoClient client)
        {
            return client;
        }

        public static DeleteResult RemoveAll<T>(this IMongoCollection<T> collection)
        {
            return collection.DeleteMany(FilterDefinition<T>.Empty);
        }
    }
}
