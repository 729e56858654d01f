CREATE SCHEMA SzczegółyKlientów;

CREATE TABLE SzczegółyKlientów.Operacje
(
    IDKlienta int NOT NULL,
    Kwota numeric(19, 4) NOT NULL,
    Zaksięgowana boolean NOT NULL
);

-- Sums of the customer's booked and unbooked operations, NULL where there are none.
CREATE PROCEDURE SzczegółyKlientów.mf_SaldoKlienta(IDKlienta int, INOUT OperacjeZaksięgowane numeric(19, 4), INOUT OperacjeNiezaksięgowane numeric(19, 4))
LANGUAGE sql
AS $$
SELECT sum(Kwota) FILTER (WHERE Zaksięgowana), sum(Kwota) FILTER (WHERE NOT Zaksięgowana)
FROM SzczegółyKlientów.Operacje
WHERE IDKlienta = $1;
$$;
